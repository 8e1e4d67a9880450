/*
 * Tells the player they lack energy, medikits or money, and offers a shop trip or a rewarded
 * video. A caller picks the resource with one of the SetAs methods, which set the icons, header
 * and shown reward and record the mode. When the video finishes, GiveReward reads that mode to
 * grant 2 energy, 1 medikit or 100 money, then saves.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using TMPro;

public class NotEnoughOfResourcePopup : Popup
{
    private enum Mode
    {
        Energy,
        Medikits,
        Money
    }

    [Header("GUI References")]
    [SerializeField]
    private TextMeshProUGUI headerText;
    [SerializeField]
    private TextMeshProUGUI videoAmountText;
    [SerializeField]
    private Image[] icons;
    [SerializeField]
    private Button watchVideoButton;

    [Header("Resources")]
    [SerializeField]
    private Sprite energyIcon;
    [SerializeField]
    private Sprite medikitIcon;
    [SerializeField]
    private Sprite moneyIcon;

    /// <summary>
    /// Stays Energy, the enum's first member, if no SetAs method runs before the video finishes.
    /// </summary>
    private Mode currentMode;

    public void OnCloseButtonClicked()
    {
        Close();
    }

    /// <summary>
    /// Saves before switching to ShopScreen, so the current totals are stored when the shop opens.
    /// </summary>
    public void OnGoToShopButtonClicked()
    {
        OWDataStorage.Instance.Save();

        ScreenManager.Instance.ShowScreen<ShopScreen>();

        Close();
    }

    public void OnWatchVideoButtonClicked()
    {
        // Stays disabled until OnVideoResult runs, so a second tap cannot start another ad while
        // one is showing.
        watchVideoButton.interactable = false;
        ShowOptions showOptions = new ShowOptions()
        {
            resultCallback = OnVideoResult
        };
        Advertisement.Show("rewardedVideo", showOptions);
    }

    public void SetAsEnergy()
    {
        currentMode = Mode.Energy;
        Array.ForEach(icons, icon => icon.sprite = energyIcon);
        headerText.text = Localization.GetString("PopUp.NotEnoughtEnergy.Title");
        // The shown amounts must match the increments in GiveReward: 2 here, 1 for medikits and
        // 100 for money.
        videoAmountText.text = "+" + 2;
    }

    public void SetAsMedikit()
    {
        currentMode = Mode.Medikits;
        Array.ForEach(icons, icon => icon.sprite = medikitIcon);
        headerText.text = Localization.GetString("PopUp.NotEnoughtMedikits.Title");
        videoAmountText.text = "+" + 1;
    }

    public void SetAsMoney()
    {
        currentMode = Mode.Money;
        Array.ForEach(icons, icon => icon.sprite = moneyIcon);
        headerText.text = Localization.GetString("PopUp.NotEnoughtMoney.Title");
        videoAmountText.text = "+" + 100;
    }

    private void GiveReward()
    {
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        switch (currentMode)
        {
            case Mode.Energy:
                data.currentEnergy += 2;
                break;

            case Mode.Medikits:
                data.currentMedikits += 1;
                break;

            case Mode.Money:
                data.currentMoney += 100;
                break;
        }

        OWDataStorage.Instance.Save();
    }

    private void OnVideoResult(ShowResult showResult)
    {
        watchVideoButton.interactable = true;
        RewardReceivedPopup popup = PopupManager.Instance.ShowPopup<RewardReceivedPopup>();
        popup.ShowResult = showResult;
        if (showResult == ShowResult.Finished)
        {
            GiveReward();
        }
    }
}

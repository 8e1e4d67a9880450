/*
 * Sells medikits for money in fixed bundles, or grants one for a watched rewarded video. Each
 * bundle button checks the balance before calling ManageMedikitBuy, which checks it again and
 * moves money into medikits. A short balance opens the money variant of NotEnoughOfResourcePopup.
 */
using Extensions.System;
using UnityEngine.Advertisements;

public class MedikitShopPopup : Popup
{
    public void MedikitForVideoButtonAction()
    {
        ShowOptions showOptions = new ShowOptions()
        {
            resultCallback = ResultCallback
        };

        Advertisement.Show("rewardedVideo", showOptions);
    }

    /// <summary>
    /// The bundles are 100 money for 1 medikit, 300 for 5 and 500 for 10.
    /// </summary>
    public void MedikitSmallButtonAction()
    {
        if(OWDataStorage.Instance.SavedData.currentMoney >= 100)
        {
            ManageMedikitBuy(100, 1);
        }
        else
        {
            ShowNotEnoughMoneyPopup();
        }
    }

    public void MedikitMediumButtonAction()
    {
        if (OWDataStorage.Instance.SavedData.currentMoney >= 300)
        {
            ManageMedikitBuy(300, 5);
        }
        else
        {
            ShowNotEnoughMoneyPopup();
        }
    }

    public void MedikitBigButtonAction()
    {
        if (OWDataStorage.Instance.SavedData.currentMoney >= 500)
        {
            ManageMedikitBuy(500, 10);
        }
        else
        {
            ShowNotEnoughMoneyPopup();
        }
    }

    /// <summary>
    /// Both amounts pass through ClampToPositive before the balance check. With 250 money and a
    /// cost of 300, the resource popup opens and neither total changes.
    /// </summary>
    private static void ManageMedikitBuy(int moneyCost, int medikitAmount)
    {
        moneyCost = moneyCost.ClampToPositive();
        medikitAmount = medikitAmount.ClampToPositive();

        if (OWDataStorage.Instance.SavedData.currentMoney < moneyCost)
        {
            ShowNotEnoughMoneyPopup();
        }
        else
        {
            OWDataStorage.Instance.SavedData.currentMoney -= moneyCost;
            OWDataStorage.Instance.SavedData.currentMedikits += medikitAmount;
        }

    }

    /// <summary>
    /// Only a Finished ad grants a medikit, but RewardReceivedPopup opens for every result so skips
    /// and failures are reported too.
    /// </summary>
    private void ResultCallback(ShowResult showResult)
    {
        if (showResult == ShowResult.Finished)
        {
            OWDataStorage.Instance.SavedData.currentMedikits += 1;
        }

        RewardReceivedPopup popup = PopupManager.Instance.ShowPopup<RewardReceivedPopup>();
        popup.ShowResult = showResult;
    }

    private static void ShowNotEnoughMoneyPopup()
    {
        NotEnoughOfResourcePopup popup = PopupManager.Instance.ShowPopup<NotEnoughOfResourcePopup>();
        popup.SetAsMoney();
    }
}

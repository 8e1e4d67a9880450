/*
 * Offers the player a choice between starting the tutorial fight and skipping it. Starting fills
 * FightManager's static fighter, stage and fight-type fields, closes this popup, and loads the
 * Tutorial scene after a 0.25 s scaled delay. Skipping first asks for confirmation in a
 * MessageBoxPopup. Only that box's close event marks the tutorial done, saves, and opens
 * CharacterNamePopup after the same delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoTutorialPopUp : Popup
{
    private void Start()
    {
        Canvas.ForceUpdateCanvases();
    }

    public void OnGoToTutorialButtonClicked()
    {
        // Boxer 1 becomes the enemy, boxer 0 the player and stage 2 the arena, the same picks
        // SettingsPopUp.GoTutorial makes. The fields are static, so they outlive the scene change.
        FightManager.enemy = GameManager.Get<BoxerManager>().boxerSet.Boxers[1].BoxerDefinition;                          
        FightManager.player = GameManager.Get<BoxerManager>().boxerSet.Boxers[0].BoxerDefinition;
        FightManager.stage = GameManager.Get<StageManager>().stageSet.Stages[2].StageInfo;
        FightManager.fightType = FightType.Tutorial;
        Close();
        StartCoroutine(GoTutorial());
    }

    public void OnSkipTutorialButtonClicked()
    {
        MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
        popup.TitleText = Localization.GetString("PopUp.Tutorial.SubPanel.Title");
        popup.CaptionText = Localization.GetString("PopUp.Tutorial.SubPanel.Content");
        popup.ButtonText = Localization.GetString("PopUp.YouDefeated.Button");

        popup.OnPopupClose += OnSkipTutorialConfirmed;
    }

    public void OnSkipTutorialConfirmed()
    {
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        data.isTutorialDone = true;
        OWDataStorage.Instance.Save();
        Close();
        StartCoroutine(ShowCharacterNamePopup());
    }

    private IEnumerator ShowCharacterNamePopup()
    {
        yield return new WaitForSeconds(0.25f);
        PopupManager.Instance.ShowPopup<CharacterNamePopup>();
    }

    private IEnumerator GoTutorial()
    {
        yield return new WaitForSeconds(0.25f);
        SceneManager.LoadScene("Tutorial");
    }
}

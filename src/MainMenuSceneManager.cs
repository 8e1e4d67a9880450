using System.Collections;
using UnityEngine;

/// <summary>
/// Starts the MainMenu scene: loads the save, applies the time away, loads the content and then shows
/// the first screen and any popup a finished fight asked for.
/// </summary>
public class MainMenuSceneManager : MonoBehaviour
{
    [SerializeField]
    private BundleManager bundleManager;

    private IEnumerator Start()
    {
        // The game services (achievements, leaderboards, ads, storage), kept across scenes.
        WelbeVo.PriledexUnit.Initialize();
        OWDataStorage.Instance.Load();
        // A cloud load answers later; guest data is there at once.
        yield return new WaitUntil(() => OWDataStorage.Instance.SavedData != null);

        // The time away is counted once a run, at the game's start; the live refill counts the rest.
        if (!GameManager.Instance.timeAwayCounted)
        {
            GameManager.Instance.StartTimeTracking();
            GameManager.Instance.timeAwayCounted = true;
        }
        OWDataStorage.Instance.SavedData.CheckTimeForExperiencePenalty();
        OWDataStorage.Instance.Save();

        bundleManager.OnSuccess += OnContentLoaded;
        bundleManager.OnError += OnContentError;
        bundleManager.StartLoading();
    }

    private void OnContentLoaded()
    {
        var gameManager = GameManager.Instance;
        gameManager.CheckForCharacters();

        ScreenManager.Instance.ShowScreenInstantly(gameManager.initialMenu ?? typeof(MainScreen));
        if (gameManager.initialPopup != null)
        {
            PopupManager.Instance.ShowPopup(gameManager.initialPopup);
        }
        gameManager.initialMenu = null;
        gameManager.initialPopup = null;

        if (!OWDataStorage.Instance.SavedData.isTutorialDone)
        {
            PopupManager.Instance.ShowPopup<GoTutorialPopUp>();
        }
    }

    private void OnContentError(string message)
    {
        var popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
        popup.TitleText = Localization.GetString("PopUp.Error.Title");
        popup.CaptionText = message;
        popup.ButtonText = Localization.GetString("PopUp.Error.Button");
    }
}

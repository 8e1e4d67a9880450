/*
 * Settings menu handlers: sound and music toggles go to GameManager, the vibration toggle writes
 * into saved data, and buttons open popups, the leaderboard, a fixed tutorial fight, or a Google
 * Play cloud load or save. The storage adapter is fetched in Awake, and its OnLoad and OnSave
 * events are subscribed while the screen is enabled. Both event handlers open a message box, and a
 * successful load replaces the local data and saves it.
 */
using WelbeVo;
using UnityEngine;

public class SettingsScreen : BaseScreen
{
    GooglePlayStorageAdapter googlePlayStorageAdapter;

    protected override void Awake()
    {
        // Call base (BACK BUTTON, MUST DO FIRST)
        base.Awake();

        // Refs
        googlePlayStorageAdapter = PriledexUnit.Storage.GetAdapter<GooglePlayStorageAdapter>();
    }

    /// <summary>
    /// Awake runs before OnEnable, so the adapter is already set here; pairing this with the
    /// removal in OnDisable keeps one handler pair attached while the screen is active and avoids
    /// duplicates after re-enabling.
    /// </summary>
    void OnEnable()
    {
        googlePlayStorageAdapter.OnLoad += OnCloudLoaded;
        googlePlayStorageAdapter.OnSave += OnCloudSaved;
    }

    void OnDisable()
    {
        googlePlayStorageAdapter.OnLoad -= OnCloudLoaded;
        googlePlayStorageAdapter.OnSave -= OnCloudSaved;
    }

    // Back button
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowPreviousScreen();
    }

    public void OnSoundToggleValueChanged(bool value)
    {
        // Apply sound
        Singleton<GameManager>.Instance.SetSoundActive(value);
    }

    public void OnMusicToggleValueChanged(bool value)
    {
        // Apply music
        Singleton<GameManager>.Instance.SetMusicActive(value);
    }

    /// <summary>
    /// The flag changes in memory only; no Save call follows here.
    /// </summary>
    public void OnVibrationToggleValueChanged(bool value)
    {
        // Apply vibration
        OWDataStorage.Instance.SavedData.isVibrationEnabled = value;
    }

    public void OnTutorialButtonClicked()
    {
        //Manage Launching

        FightManager.enemy = GameManager.Get<BoxerManager>().boxerSet.Boxers[1].BoxerDefinition;
        // Fixed indices pick the player, the opponent and the stage; FightManager's static fields
        // keep these values across the scene change because they are set before LoadScene.
        FightManager.player = GameManager.Get<BoxerManager>().boxerSet.Boxers[0].BoxerDefinition;
        FightManager.stage = GameManager.Get<StageManager>().stageSet.Stages[2].StageInfo;
        FightManager.fightType = FightType.Tutorial;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
    }

    public void OnLeaderboardButtonClicked()
    {
        PriledexUnit.Leaderboards.Current.ShowOwnGUI();
    }

    public void OnRenamePlayerButtonClicked()
    {
        Singleton<PopupManager>.Instance.ShowPopup<CharacterNamePopup>();
    }

    public void OnChangeLanguageButtonClicked()
    {
        Singleton<PopupManager>.Instance.ShowPopup<LanguageSelectionPopup>();
    }

    public void OnCloudLoadButtonClicked()
    {
        googlePlayStorageAdapter.LoadWithOwnGUI<OWPersistentData>();
    }

    public void OnCloudSaveButtonClicked()
    {
        // Uploads the current in-memory SavedData; the outcome comes back through OnSave to
        // OnCloudSaved.
        googlePlayStorageAdapter.SaveWithOwnGUI<OWPersistentData>(OWDataStorage.Instance.SavedData);
    }

    void OnCloudLoaded(IStorageAdapter storageAdapter, StorageAdapterRequestResult requestResult, object result)
    {
        // Show message box
        var messageBox = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
        // The popup opens before the check, so success and failure both show it; success needs the
        // adapter type, a Success result and an OWPersistentData payload, and any other
        // combination takes the failure branch.
        if (storageAdapter is GooglePlayStorageAdapter && requestResult == StorageAdapterRequestResult.Success && result is OWPersistentData)
        {
            OWDataStorage.Instance.SavedData = (OWPersistentData)result;
            // Writes the downloaded data to local storage right away.
            OWDataStorage.Instance.Save();

            // Any language other than "en" gets the Spanish text.
            messageBox.TitleText = Localization.CurrentLanguage == "en" ? "Cloud load OK" : "Carga correcta";
            messageBox.CaptionText = Localization.CurrentLanguage == "en" ? "Game was loaded successfully from Google Play Services." : "Los datos se han cargado correctamente de los servicios de Google.";
        }
        else
        {
            messageBox.TitleText = Localization.CurrentLanguage == "en" ? "Cloud load failed" : "Error de carga";
            messageBox.CaptionText = Localization.CurrentLanguage == "en" ? "Data was not loaded." : "Los datos no se han podido cargar.";
            // Appends the result object to the message, so whatever the adapter returned appears
            // after the failure text.
            messageBox.CaptionText += string.Format(" {0}", result);
        }
    }

    void OnCloudSaved(IStorageAdapter storageAdapter, StorageAdapterRequestResult requestResult, object result)
    {
        // Show message box
        var messageBox = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
        // Save success checks only the adapter type and the request result; the payload is not
        // inspected.
        if (storageAdapter is GooglePlayStorageAdapter && requestResult == StorageAdapterRequestResult.Success)
        {
            messageBox.TitleText = Localization.CurrentLanguage == "en" ? "Cloud save OK" : "Guardado correcto";
            messageBox.CaptionText = Localization.CurrentLanguage == "en" ? "Game is saved in Google Play Services." : "Los datos se han guardado en los servicios de Google.";
        }
        else
        {
            messageBox.TitleText = Localization.CurrentLanguage == "en" ? "Cloud save failed" : "Error de guardado";
            messageBox.CaptionText = Localization.CurrentLanguage == "en" ? "Cannot save game in Google Play Services." : "Los datos no se han guardado en los servicios de Google.";
            messageBox.CaptionText += string.Format(" {0}", result);
        }
    }
}

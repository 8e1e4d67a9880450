/*
 * Mirrors the saved language, music and sound settings onto toggles and writes toggle changes
 * back. Start syncs the toggles from saved data, and the language, music and sound handlers call
 * it again after each change. The game-services toggle stores an authmode flag in PlayerPrefs. The
 * tutorial button sets up the same fight as GoTutorialPopUp and loads the Tutorial scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsPopUp : Popup
{
    [SerializeField]
    private Toggle engLang;
    [SerializeField]
    private Toggle esLang;
    [SerializeField]
    private Toggle gameServices;
    [SerializeField]
    private Toggle music;
    [SerializeField]
    private Toggle sound;

    void Start()
    {
        Canvas.ForceUpdateCanvases();

        // Any language other than en shows the Spanish toggle as on.
        if (OWDataStorage.Instance.SavedData.currentLanguage == "en")
        {
            esLang.isOn = false;
            engLang.isOn = true;
        }
        else
        {
            engLang.isOn = false;
            esLang.isOn = true;
        }

        if (OWDataStorage.Instance.SavedData.isMusicOn)
            music.isOn = true;
        else
            music.isOn = false; 

        if (OWDataStorage.Instance.SavedData.isSoundOn)
            sound.isOn = true;
        else
            sound.isOn = false;
    }

    public void EngLanguageValueChange(bool value)
    {
        // The two language toggles act as a pair: turning English off selects Spanish, and
        // EspLanguageValueChange does the reverse.
        OWDataStorage.Instance.SavedData.currentLanguage = value ? "en" : "es";

        Localization.CurrentLanguage = OWDataStorage.Instance.SavedData.currentLanguage;

        // Setting Toggle.isOn fires onValueChanged when the value changes. If these handlers are
        // wired to the toggles, this call can re-enter them, and it stops once the toggles match
        // the saved data.
        Start();
    }

    public void EspLanguageValueChange(bool value)
    {
        OWDataStorage.Instance.SavedData.currentLanguage = value ? "es" : "en";
        Localization.CurrentLanguage = OWDataStorage.Instance.SavedData.currentLanguage;
        Start();
    }

    public void GameServicesValueChange(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("authmode", 1);
            OWDataStorage.Instance.Save();
        }
        else
        {
            PlayerPrefs.SetInt("authmode", 0);
            OWDataStorage.Instance.Save();
        }
    }

    public void MusicValueChange(bool value)
    {
        OWDataStorage.Instance.SavedData.isMusicOn = value;
        GameManager.Instance.SetMusicActive(value);
        Start();
    }

    public void SoundValueChange(bool value)
    {
        OWDataStorage.Instance.SavedData.isSoundOn = value;
        GameManager.Instance.SetSoundActive(value);
        Start();
    }

    public void GoTutorial()
    {
        FightManager.enemy = GameManager.Get<BoxerManager>().boxerSet.Boxers[1].BoxerDefinition;
        FightManager.player = GameManager.Get<BoxerManager>().boxerSet.Boxers[0].BoxerDefinition;
        FightManager.stage = GameManager.Get<StageManager>().stageSet.Stages[2].StageInfo;
        FightManager.fightType = FightType.Tutorial;
        OWDataStorage.Instance.Save();
        SceneManager.LoadScene("Tutorial");
        Close();
    }

    public void CloseButton()
    {
        Close();
    }
}

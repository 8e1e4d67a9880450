/*
 * Pauses the game while open and lets the player toggle sound and music, resume, or quit to the
 * main menu. Time is frozen on enable and restored only by the resume or menu coroutines.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PausePopup : Popup
{
    private OWPersistentData SavedData
    {
        get { return OWDataStorage.Instance.SavedData; }
    }

    [SerializeField]
    private GameObject soundDisabledImage;
    [SerializeField]
    private GameObject musicDisabledImage;

    protected override void Awake()
    {
        base.Awake();
        // Makes the disabled-state images match the saved settings as soon as the popup exists.
        CheckSoundAndMusicState();
    }

    private void OnEnable()
    {
        Time.timeScale = 0;
    }

    public void OnSoundButtonClicked()
    {
        // Flips the saved flag, pushes it to GameManager, then refreshes the icons from that same
        // flag.
        SavedData.isSoundOn = !SavedData.isSoundOn;
        GameManager.Instance.SetSoundActive(SavedData.isSoundOn);
        CheckSoundAndMusicState();
    }

    public void OnMusicButtonClicked()
    {
        SavedData.isMusicOn = !SavedData.isMusicOn;
        GameManager.Instance.SetMusicActive(SavedData.isMusicOn);
        CheckSoundAndMusicState();
    }

    public void OnMainMenuButtonClicked()
    {
        StartCoroutine(StartReturningToMainMenu());
        Close(); 
    }

    public void OnResumeButtonClicked()
    {
        StartCoroutine(StartResuming());
        Close();
    }

    IEnumerator StartResuming()
    {
        // The wait must use real time because Time.timeScale is 0 here; a scaled WaitForSeconds
        // would never finish.
        yield return new WaitForSecondsRealtime(0.6666f);
        Time.timeScale = 1;
    }

    private IEnumerator StartReturningToMainMenu()
    {
        yield return new WaitForSecondsRealtime(0.3333f);
        Time.timeScale = 1;
        OWDataStorage.Instance.Save();
        SceneManager.LoadScene("MainMenu");
    }

    private void CheckSoundAndMusicState()
    {
        soundDisabledImage.gameObject.SetActive(!SavedData.isSoundOn);
        musicDisabledImage.gameObject.SetActive(!SavedData.isMusicOn);
    }
}

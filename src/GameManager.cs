/*
 * Keeps one object that survives scene loads and holds shared game data: audio settings, icon and
 * name tables, and a training experience table. Awake starts two endless coroutines. One polls the
 * screen every second and raises events when the aspect ratio or the orientation changes. The
 * other ticks a saved energy countdown that adds two energy every 600 seconds. StartTimeTracking
 * credits the same energy for the time since the saved timestamp, and Get hands out child manager
 * components, caching each one by type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Extensions.System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Analytics;

[Prefab("Managers/GameManager", true)]
public sealed class GameManager : Singleton<GameManager>
{
    public event Action<float> OnScreenAspectRatioChanged = a => { };
    public event Action<ScreenOrientation> OnScreenOrientationChanged = a => { };

    public event Action OnEnergyRefill = () => { };

    [SerializeField]
    AudioMixer audioMixer = default(AudioMixer);

    public bool nextFight;
    public bool timeAwayCounted;

    public System.Type initialMenu;
    public System.Type initialPopup;

    public GameObject hitEffect;
    public GameObject hitSound;

    public string[] engChampionshipNames;
    public string[] espChampionshipNames;

    private readonly Dictionary<Type, MonoBehaviour> managerMap = new Dictionary<Type, MonoBehaviour>();

    float currentAspectRatio;
    ScreenOrientation currentOrientation;

    public AudioMixer AudioMixer
    {
        get { return audioMixer; }
    }

    public AudioClip[] numbers = new AudioClip[10];

    int[] trainingExpirienceTable = new[] {
    0,
    25,
    50,
    75,
    100,
    125,
    150,
    175,
    200,
    225,
    250,
    275,
    300,
    325,
    350,
    375,
    400,
    425,
    450,
    475,
    500,
    525,
    550,
    575,
    600,
    625,
    650,
    675,
    700,
    725,
    750,
    775,
    800,
    825,
    850,
    875,
    900,
    925,
    950,
    975,
    1000,
    1050,
    1100,
    1150,
    1200,
    1250,
    1300,
    1350,
    1400,
    1450,
    1500,
    1600,
    1700,
    1800,
    1900,
    2000,
    2100,
    2200,
    2300,
    2400,
    2500,
    2750,
    3000,
    3250,
    3500,
    3750,
    4000,
    4250,
    4500,
    4750,
    5000,
    5500,
    6000,
    6500,
    7000,
    7500,
    8000,
    8500,
    9000,
    9500,
    10000
    };

    public Sprite[] glovesIcons = new Sprite[12];
    public Sprite[] pantsIcons = new Sprite[12];

    private void Awake()
    {
        DontDestroyOnLoad(this);
        Instance.StartCoroutine(Instance.CheckForScreenChanges());
        Instance.StartCoroutine(Instance.StartEnergyRefill());
    }
    public void SetSoundActive(bool value)
    {
        // The mixer parameter is in decibels: 0 plays sound at full level and -80 silences it. The
        // choice is also saved.
        audioMixer.SetFloat("SoundVolume", value ? 0 : -80);
        OWDataStorage.Instance.SavedData.isSoundOn = value;
        OWDataStorage.Instance.Save();
    }
    public void SetMusicActive(bool value)
    {
        // When on, music plays 6 dB below full level.
        audioMixer.SetFloat("MusicVolume", value ? -6 : -80);
        OWDataStorage.Instance.SavedData.isMusicOn = value;
        OWDataStorage.Instance.Save();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    /// <summary>
    /// A found component is cached by its type, so later calls skip the child search. A missing one
    /// returns null and is not cached, so every later call searches again.
    /// </summary>
    public static T Get<T>() where T : MonoBehaviour
    {
        if (Instance.managerMap.ContainsKey(typeof(T)))
            return (T)Instance.managerMap[typeof(T)];
        var manager = Instance.GetComponentInChildren<T>();
        if (manager == null)
            return null;
        Instance.managerMap.Add(typeof(T), manager);
        return manager;
    }
    public void TakeScreenshot()
    {
        Instance.StartCoroutine(Instance.TakeScreenshotCoroutine());
    }

    public void ExitApplication()
    {
        Application.Quit();
    }
    /// <summary>
    /// Adds table entries in order until the running total passes experience, then returns the
    /// index before that one. For example, 30 is passed at index 2 (total 75) and returns 1, and 10
    /// is passed at index 1 (total 25) and returns 0. Zero or negative experience returns 0.
    /// </summary>
    public int ExperienceToStats(int experience)
    {
        int total = 0;

        if(experience > 0)
        {
            for (int i = 0; i < Instance.trainingExpirienceTable.Length; i++)
            {
                total += Instance.trainingExpirienceTable[i];
                if (total > experience)
                {
                    return i - 1;
                }
            }
        }

        return 0;
    }
    public int GetTrainingExpirienceTableEntry(int index)
    {
        return trainingExpirienceTable[index];
    }
    /// <summary>
    /// Uses the same running total but returns how far experience reaches into the entry it falls
    /// in. For example, 30 falls in index 2, which covers totals 25 to 75, so the result is 50 -
    /// (75 - 30) = 5.
    /// </summary>
    public int ExperienceToNextLevel(int experience)
    {
        int total = 0;

        if (experience > 0)
        {
            for (int i = 0; i < Instance.trainingExpirienceTable.Length; i++)
            {
                total += Instance.trainingExpirienceTable[i];
                if (total > experience)
                {
                    return Instance.trainingExpirienceTable[i] - (total - experience);
                }
            }
        }

        return 0;
    }
    private IEnumerator CheckForScreenChanges()
    {
        yield return null;
        Instance.currentAspectRatio = (float)Screen.width / Screen.height;
        Instance.currentOrientation = Screen.orientation;

        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            var ratio = (float)Screen.width / Screen.height;
            // The ratios are compared exactly, so any width or height change that alters the float
            // raises the event.
            if (currentAspectRatio != ratio)
            {
                Instance.currentAspectRatio = ratio;
                Instance.OnScreenAspectRatioChanged(Instance.currentAspectRatio);
            }
            if (Instance.currentOrientation != Screen.orientation)
            {
                Instance.currentOrientation = Screen.orientation;
                Instance.OnScreenOrientationChanged(Instance.currentOrientation);
            }
        }
    }
    public void StartTimeTracking()
    {
        // The difference is treated as milliseconds: 600000 is ten minutes, and dividing by 1000
        // gives seconds.
        var timeDif = DateTime.UtcNow.ToUnixMillisecs() - OWDataStorage.Instance.SavedData.lastTimeStamp;
        var data = OWDataStorage.Instance.SavedData;

        // Each whole ten minutes away grants two energy, and the leftover seconds come off the
        // running countdown. If the countdown goes below zero, one more refill is due. For
        // example, 25 minutes away with 200 seconds left gives 4 energy for the two full periods.
        // Then 200 - 300 = -100 becomes 500 and adds 2 more, making 6 before the cap of 10.
        var newEnergy = (int)(timeDif / 600000) * 2;

        data.remainingSecondsForEnergyRefill -= (int)((timeDif % 600000) / 1000);
        if (data.remainingSecondsForEnergyRefill < 0)
        {
            data.remainingSecondsForEnergyRefill += 600;
            newEnergy += 2;
        }

        data.currentEnergy = (data.currentEnergy + newEnergy).ClampTo(0, 10);
        OWDataStorage.Instance.Save();
    }
    public IEnumerator StartEnergyRefill()
    {
        // The saved data may not be loaded yet at startup, so the loop waits until it exists.
        yield return new WaitUntil(() => OWDataStorage.Instance.SavedData != null);

        while (true)
        {
            var data = OWDataStorage.Instance.SavedData;

            if (data.currentEnergy < 10)
            {
                // The clamp keeps the countdown between 0 and 600. Only a completed refill is
                // saved here, not each second that ticks by.
                data.remainingSecondsForEnergyRefill = (data.remainingSecondsForEnergyRefill - 1).ClampTo(0, 600);

                if (data.remainingSecondsForEnergyRefill <= 0)
                {
                    data.remainingSecondsForEnergyRefill = 600;
                    data.currentEnergy = (data.currentEnergy + 2).ClampTo(0, 10);

                    OnEnergyRefill();
                    OWDataStorage.Instance.Save();
                }
            }
            else
            {
                // While energy is full, the countdown is held at 600, so it restarts from a full
                // ten minutes once energy drops.
                data.remainingSecondsForEnergyRefill = 600;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
    private IEnumerator TakeScreenshotCoroutine()
    {
        // Waiting until the end of the frame lets ReadPixels capture the finished image from the
        // current render target.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenshotTexture.Apply();
        byte[] screenshotData = screenshotTexture.EncodeToPNG();
        Destroy(screenshotTexture);

        string filename = string.Format("Screenshot {0}x{1} {2}.png", width, height, System.DateTime.Now.ToString("yyyyMMdd-HHmmss"));
        string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), filename);

        File.WriteAllBytes(path, screenshotData);
    }
    public void CheckForCharacters()
    {
        // Copies the saved player name onto the first boxer's definition, but only when a name has
        // been saved.
        if (OWDataStorage.Instance.SavedData.playerCharacterName != null)
            Get<BoxerManager>().boxerSet.Boxers[0].BoxerDefinition.CharacterName = OWDataStorage.Instance.SavedData.playerCharacterName;
    }
    public void ShowRewardedVideo()
    {
    }
    public void ShowSkippableVideo()
    {
    }
}

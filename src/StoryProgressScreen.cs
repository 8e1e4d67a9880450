using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Extensions.System;
using UnityEngine.SceneManagement;
using WelbeVo;

/// <summary>
/// Story chapter screen: shows player stats and story health, the chapter's fight tree, and starts
/// story fights or heals with medikits.
/// </summary>
public class StoryProgressScreen : BaseScreen
{
    //Left Panel references
    [Header("Left panel")]
    [SerializeField]
    RawImage characterPortrait = null;

    [SerializeField]
    TextMeshProUGUI characterName = null;

    [SerializeField]
    TextMeshProUGUI strenght = null;

    [SerializeField]
    TextMeshProUGUI endurance = null;

    [SerializeField]
    TextMeshProUGUI agility = null;

    [SerializeField]
    TextMeshProUGUI health = null;

    [SerializeField]
    Image healthBarFill = null;

    //Current mode references
    [Header("Right area")]    
    [SerializeField]
    StoryFightTree storyFightTree = null;

    [SerializeField]
    Button continueButton = null;

    [SerializeField]
    TextMeshProUGUI championshipName = null;

     [SerializeField]
    Transform starHolder = null;

     RealtimePortrait realtimePortrait;

    void Start()
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        //Raffle new fights if it is empty (in other words, it is first time playing)
        //or when the current chapter is completed with success or failure
        if (storedData.storyFights.Length == 0 ||
            storedData.IsStoryChapterCompletedSuccessfully() || storedData.IsStoryChapterFailed())
        {
            // Create and store each entry, at random but making sure they are all unique
            storedData.GenerateNewStoryChapterFights();

            //Save the info
            OWDataStorage.Instance.Save();
        }

        //Character portrait
        realtimePortrait = GameManager.Get<BoxerManager>().GetBoxer(0).BoxerDefinition.CreateRealTimePortrait(); 
        // The portrait texture is owned by realtimePortrait and released in OnDestroy.
        characterPortrait.texture = realtimePortrait.Texture; 

        //Instantiate the StoryFightTree
        storyFightTree.Initialize();

        //Character Panel Info
        SetUpPanel(true);

        // Check if there is a pending fight
        if (Singleton<GameManager>.Instance.nextFight)
        {
            //Press continue button
            OnContinueButtonClicked();

            // Reset bool
            Singleton<GameManager>.Instance.nextFight = false;
        }
    }

    /// <summary>
    /// Releases the realtime portrait created in Start.
    /// </summary>
    void OnDestroy()
    {
        if (realtimePortrait != null)
            realtimePortrait.Destroy();
    }

    // Calculate current Health according to the Endurance Level
    public int MaximumHealth()
    {
        // Maximum health is 100 plus 25 per endurance stat point, e.g. stat 3 gives 100 + 3 × 25 =
        // 175.
        return 100 + Singleton<GameManager>.Instance.ExperienceToStats(OWDataStorage.Instance.SavedData.enduranceExperience) * 25;

    }

    //Screen Buttons

    // Back button
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowScreen<StorySelectionScreen>();
    }

    // Continue - Do the fight button
    public void OnContinueButtonClicked()
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        // Energy and health are checked separately, so with neither left both popups open; the
        // fight starts only when both are above zero.
        if(storedData.currentEnergy == 0)
        {
            //Show energy popup
            var energyPopup = Singleton<PopupManager>.Instance.ShowPopup<NotEnoughOfResourcePopup>();
            energyPopup.SetAsEnergy();
        }
        
        if(storedData.storyHealth <= 0)
        {
            //Show health popup
            Singleton<PopupManager>.Instance.ShowPopup<NotEnoughHealthPopUp>();
        }
        
        if(storedData.storyHealth > 0 && storedData.currentEnergy > 0)
        {
            FightSetUp();

            //We show the interstitial
            PriledexUnit.Ads.ShowInterstitial();

            SceneManager.LoadScene("FightScene");
        }
    }

    // Go to Gym 
    public void OnGoToGymButtonClicked()
    {
        Singleton<ScreenManager>.Instance.ShowScreen<GymScreen>();
    }

    // Use Medkit
    public void OnUseMedikitButtonClicked()
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        // Full health is MaximumHealth, which endurance raises above 100.
        if(storedData.storyHealth == MaximumHealth())
        {
            Debug.Log("Ya estas lleno de vida Popup!");
        }
        if(storedData.currentMedikits == 0)
        {
            //Show medikit popup
            var medikitPopup = Singleton<PopupManager>.Instance.ShowPopup<NotEnoughOfResourcePopup>();
            medikitPopup.SetAsMedikit();
        }

        if(storedData.storyHealth < MaximumHealth() && storedData.currentMedikits != 0)
        {
            storedData.currentMedikits --;
            // One medikit adds 25 health, then the value is clamped to MaximumHealth, e.g. 110
            // becomes 125, not 135, at maximum 125.
            storedData.storyHealth += 25; //Medikit Amount

            if(storedData.storyHealth > MaximumHealth())
            {
                storedData.storyHealth = MaximumHealth();
            }

            //Character Panel Info
            SetUpPanel(false);

            //Save the info
            OWDataStorage.Instance.Save();
        }
    }

    void FightSetUp()
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        // Set boxers
        var boxerManager = GameManager.Get<BoxerManager>();
        FightManager.player = boxerManager.GetBoxer(0).BoxerDefinition;
        // The foe comes from the current story fight; the stage is picked by the chapter index, so
        // stageSet needs at least as many stages as chapters.
        FightManager.enemy = boxerManager.GetBoxer(storedData.GetCurrentFoeIdentifier()).BoxerDefinition;

        // Set stage
        var stageManager = GameManager.Get<StageManager>();
        FightManager.stage = stageManager.stageSet.Stages[storedData.storyChapterIndex].StageInfo;

        //Set fight mode
        FightManager.fightType = FightType.Story;
    }

    /// <summary>
    /// Refreshes the left panel; when updatePrestige is true it also redraws the championship name
    /// and stars.
    /// </summary>
    void SetUpPanel(bool updatePrestige)
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        //Name
        characterName.text = storedData.playerCharacterName;

        //Get the stats texts 
        string strenghtWord = Localization.GetString("GUI.Label.Strength");
        string enduranceWord = Localization.GetString("GUI.Label.Endurance");
        string agilityWord = Localization.GetString("GUI.Label.Agility");

        int playerStrength = Singleton<GameManager>.Instance.ExperienceToStats(storedData.strengthExperience);
		int playerEndurance = Singleton<GameManager>.Instance.ExperienceToStats(storedData.enduranceExperience);
		int playerAgility = Singleton<GameManager>.Instance.ExperienceToStats(storedData.agilityExperience);

        strenght.text = string.Format(" {0}:<pos=88%>{1}", strenghtWord, playerStrength);
        endurance.text = string.Format(" {0}:<pos=88%>{1}", enduranceWord, playerEndurance);
        agility.text = string.Format(" {0}:<pos=88%>{1}", agilityWord, playerAgility);

        //First time fighting if combat index is 0, then maximum health
        if(storedData.storyCombatIndex == 0)
        {
            // At the start of a chapter (combat index 0), health is reset to full and written into
            // the saved data.
            storedData.storyHealth = MaximumHealth();
        }

        //Calculate % of health
        int currenthealth = storedData.storyHealth;
		int maximumHealth =  MaximumHealth();

        // Integer percent, rounded down, e.g. 130 of 175 gives 13000 / 175 = 74%.
        int healthpercent = (currenthealth*100)/maximumHealth;

        health.text = string.Format("{0}%", healthpercent);
        healthBarFill.fillAmount = healthpercent * 0.01f; //(healthpercent /100)

        if(updatePrestige)
        {
            //Updating championship name and stars
            championshipName.text = storedData.currentLanguage == "en" ? Singleton<GameManager>.Instance.engChampionshipNames[storedData.prestige] : Singleton<GameManager>.Instance.espChampionshipNames[storedData.prestige];

            //Set the right prestige starts
            for(int iChild = 0; iChild < starHolder.childCount; iChild++)
            {
                var childStar = starHolder.GetChild(iChild).gameObject;
                // Stars up to and including the prestige index are lit, so prestige 0 shows one
                // star.
                childStar.SetActive(iChild <= storedData.prestige);
            }
        }
    }
}

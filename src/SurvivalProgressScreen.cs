using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Extensions.UnityEngine;
using WelbeVo;

/// <summary>
/// Survival screen: lists past fights, rolls a new random opponent each time it starts, and shows a
/// placeholder for the round after.
/// </summary>
public class SurvivalProgressScreen : BaseScreen
{
    //Left Panel references
    [Header("Left panel")]
    [SerializeField]
    TextMeshProUGUI playerNameText = null;

    [SerializeField]
    RawImage playerPortrait = null;

    [SerializeField]
    TextMeshProUGUI strengthText = null;

    [SerializeField]
    TextMeshProUGUI enduranceText = null;

    [SerializeField]
    TextMeshProUGUI agilityText = null;

    [SerializeField]
    TextMeshProUGUI healthPercentageText = null;
    
    [SerializeField]
    Image healthBarFill = null;

    //Current RightPanel 
    [Header("RightPanel")]
    [SerializeField]

    TextMeshProUGUI nextRound = null;

    [SerializeField]
    TextMeshProUGUI bestScore = null;

    [SerializeField]
    SurvivalOpponentDisplay survivalOpponentDisplayPrefab = null;

    [SerializeField]

    Transform survivalOpponentDisplayHolder = null;

    [SerializeField]
    ScriptedFight currentFight = null;

    //Misc
    [Header("Misc")]
    [SerializeField]
    Button continueButton = null;

    RealtimePortrait realtimePortrait;
    /// <summary>
    /// The new fight is rolled on every Start, so leaving and returning re-rolls the opponent for
    /// the same round.
    /// </summary>
    void Start()
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        SetUpPanel();        

        //Instantiate the previous fights
        for(int i = 0; i < storedData.survivalFights.Length; i++)
        {
            //Set up the fight
            ScriptedFight fight = storedData.survivalFights[i];

            //Set up the display
            SurvivalOpponentDisplay display = CreateSurvivalOpponentDisplay();
            display.SetUp(fight.stageIdentifier, GameManager.Get<BoxerManager>().GetBoxer(fight.foeCharacterIdentifier).BoxerDefinition, fight.championshipLevel, true);

        }

        //Generate new fight
        ScriptedFight newFight = CreateFight();

        //Add the current fight  to the display
        SurvivalOpponentDisplay newDisplay = CreateSurvivalOpponentDisplay();
        newDisplay.SetUp(newFight.stageIdentifier,GameManager.Get<BoxerManager>().GetBoxer(newFight.foeCharacterIdentifier).BoxerDefinition, newFight.championshipLevel, false);

        //Set up current fight
        currentFight = newFight;

        //Make UI Button for next unknown fight
        SurvivalOpponentDisplay extraDisplay = CreateSurvivalOpponentDisplay();
        // The extra display has no boxer, so it shows the unknown icon; SetUp adds one more, so it
        // shows the round two places on.
        extraDisplay.SetUp(storedData.survivalCombatIndex + 1, null, 0, false);

        // Check if there is a pending fight
        if (Singleton<GameManager>.Instance.nextFight && continueButton.interactable)
        {
            //Press continue button
            OnContinueButtonClicked();

            // Reset bool
            Singleton<GameManager>.Instance.nextFight = false;
        }
    }

    void OnDestroy()
    {
        if(realtimePortrait != null)
            realtimePortrait.Destroy();
    }

    //Create Display
    SurvivalOpponentDisplay CreateSurvivalOpponentDisplay()
    {
        var display = Instantiate(survivalOpponentDisplayPrefab);
        display.transform.SetParent(survivalOpponentDisplayHolder, false);
        return display;
    }

    // Back button press
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowScreen<VersusModeScreen>();
    }

    // Continue - Do the fight button
    public void OnContinueButtonClicked()
    {
        var storedData = OWDataStorage.Instance.SavedData;

        // With no energy and health above zero, only the energy popup opens, and the inner check
        // keeps the fight from starting.
        if(storedData.currentEnergy <= 0)
        {
            //Show energy popup
            var energyPopup = Singleton<PopupManager>.Instance.ShowPopup<NotEnoughOfResourcePopup>();
            energyPopup.SetAsEnergy();
        }
        
        if(storedData.survivalHealth <= 0)
        {
            //Not enough health
            Singleton<PopupManager>.Instance.ShowPopup<NotEnoughHealthPopUp>();
        }
        else
        {
            if(storedData.currentEnergy != 0)
            {
                FightSetUp();

                //We show the interstitial
                PriledexUnit.Ads.ShowInterstitial();

                UnityEngine.SceneManagement.SceneManager.LoadScene("FightScene");
            }
        }
    }

    /// <summary>
    /// Same formula as the story screen: 100 plus 25 per endurance stat point.
    /// </summary>
    public int MaximumHealth()
    {
        return 100 + Singleton<GameManager>.Instance.ExperienceToStats(OWDataStorage.Instance.SavedData.enduranceExperience) * 25;
    }
    
    ScriptedFight CreateFight()
    {
        // Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        ScriptedFight fight;
        fight = new ScriptedFight();

        //Random Championship level based on the round Number, but with a maximum range of 1 up and 1 down of where you are at the moment
        int minimumChampionship = storedData.survivalCombatIndex == 0 ? 0 : storedData.survivalCombatIndex - 1; 
        // Random.Range with ints excludes the maximum, e.g. at round index 3 the level is drawn
        // from 2..4; from index 9 on the minimum is held at the capped maximum's 8.
        int maximumChampionship = storedData.survivalCombatIndex > 9 ? 9 : storedData.survivalCombatIndex + 2; //Plus 2 because Random.Range doesn't take the highest value included
        int randomChampionship = Random.Range(Mathf.Min(minimumChampionship, maximumChampionship - 1), maximumChampionship);
        fight.championshipLevel = randomChampionship;

        //Set stage to the current round number
        fight.stageIdentifier = storedData.survivalCombatIndex;

        //Random Foe
        fight.foeCharacterIdentifier = Random.Range(1, 12);

        return fight;
    }

    void FightSetUp()
    {
        // Set boxers
        FightManager.player = GameManager.Get<BoxerManager>().boxerSet.Boxers[0].BoxerDefinition;
        // The stage actually used is random from 0..4, independent of the stageIdentifier stored
        // on the fight.
        FightManager.enemy = GameManager.Get<BoxerManager>().boxerSet.Boxers[currentFight.foeCharacterIdentifier].BoxerDefinition;

        // Set stage
        FightManager.stage = GameManager.Get<StageManager>().stageSet.Stages[UnityEngine.Random.Range(0, 5)].StageInfo;

        //Set fight mode
        FightManager.fightType = FightType.Survival;

        //Current fight
        FightManager.currentFight = currentFight;
    }

    /// <summary>
    /// Rebuilds the portrait each time and destroys the old one first so textures are not leaked.
    /// </summary>
    void SetUpPanel()
    {
        //Get save data
        var storedData = OWDataStorage.Instance.SavedData;

        //Name
        playerNameText.text = storedData.playerCharacterName;

        //Portraits
        if(realtimePortrait != null)
            realtimePortrait.Destroy();

        realtimePortrait = GameManager.Get<BoxerManager>().GetBoxer(0).BoxerDefinition.CreateRealTimePortrait(); 
        
        playerPortrait.texture = realtimePortrait.Texture; 

        int playerStrength = Singleton<GameManager>.Instance.ExperienceToStats(storedData.strengthExperience);
        int playerEndurance = Singleton<GameManager>.Instance.ExperienceToStats(storedData.enduranceExperience);
        int playerAgility = Singleton<GameManager>.Instance.ExperienceToStats(storedData.agilityExperience);
    
        strengthText.text = string.Format("{0}:<pos=80%>{1}", Localization.GetString("GUI.Label.Strength"), playerStrength);
        enduranceText.text = string.Format("{0}:<pos=80%>{1}", Localization.GetString("GUI.Label.Endurance"), playerEndurance);
        agilityText.text = string.Format("{0}:<pos=80%>{1}", Localization.GetString("GUI.Label.Agility"), playerAgility);

        //Health Percent
        healthPercentageText.text = string.Format("{0}%", storedData.survivalHealth);
        // Survival health is shown directly as a percent, so it is treated as 0..100.
        healthBarFill.fillAmount = storedData.survivalHealth * 0.01f;

        nextRound.text = storedData.currentLanguage == "en" ? "Next Round: " + (storedData.survivalCombatIndex +1) : "Siguiente Ronda: " + (storedData.survivalCombatIndex +1);
        bestScore.text = storedData.currentLanguage == "en" ? "(Best Score: " + (storedData.bestSurvivalCombatIndex + 1) + ")" : "(Mejor puntuación: " + (storedData.bestSurvivalCombatIndex + 1) + ")";

        //Check for defeat
        if(storedData.survivalHealth == 0)
        {
            // At exactly 0 health the run is over: Continue is disabled and the defeat popup is
            // shown.
            continueButton.interactable = false;
            Singleton<PopupManager>.Instance.ShowPopup<SurvivalDefeatedPopup>();
        }
    }
}

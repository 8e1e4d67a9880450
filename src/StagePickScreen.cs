using System.Collections.Generic;
using UnityEngine;
using Extensions.UnityEngine;
using WelbeVo;

/// <summary>
/// Stage picker: builds one display per stage identifier and remembers the selected one for the
/// next fight.
/// </summary>
public class StagePickScreen : BaseScreen
{
    [SerializeField]
    StageDisplay stageDisplayPrefab = null;
    [SerializeField]
    Transform stageDisplayHolder = null;

    readonly List<StageDisplay> stageDisplays = new List<StageDisplay>();

    /// <summary>
    /// int.MinValue marks "nothing selected yet"; Continue sets up no fight while it is left.
    /// </summary>
    int selectedStageIdentifier = int.MinValue;

    protected override void Awake()
    {
        // Call base
        base.Awake();

        // Initialize
        stageDisplays.Clear();
        // Any children left in the holder are removed first so the list and the holder stay
        // one-to-one.
        stageDisplayHolder.DestroyChildren();

        foreach (var stageIdentifier in GameManager.Get<StageManager>().StageIdentifiers)
        {
            // Create and initialize
            var stageDisplay = Instantiate(stageDisplayPrefab);
            stageDisplay.transform.SetParent(stageDisplayHolder, false);
            stageDisplay.SetStage(stageIdentifier);
            stageDisplays.Add(stageDisplay);

            // Listen
            stageDisplay.OnPress += OnStageDisplayPressed;
        }
    }

    /// <summary>
    /// When a fight was queued by the previous scene, this screen skips its own UI and goes
    /// straight back to the fight with the last stage values still in FightManager.
    /// </summary>
    void Start()
    {
        // Check if there is a pending fight
        if (Singleton<GameManager>.Instance.nextFight)
        {
            // Reset bool
            Singleton<GameManager>.Instance.nextFight = false;

            //We show the interstitial
            PriledexUnit.Ads.ShowInterstitial();

            // Go straight to fight
            UnityEngine.SceneManagement.SceneManager.LoadScene("FightScene");
        }
    }

    // Back button
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowScreen<MainScreen>();
    }

    // Continue button
    public void OnContinueButtonClicked()
    {
        // Energy must be above zero; otherwise only the energy popup is shown and no fight is set
        // up. With energy, the press does nothing until a stage is picked.
        if (OWDataStorage.Instance.SavedData.currentEnergy > 0)
        {
            if (selectedStageIdentifier == int.MinValue)
                return;

            // Set up fight
            SetUpFight();

            //We show the interstitial
            PriledexUnit.Ads.ShowInterstitial();

            // Load fight scene
            UnityEngine.SceneManagement.SceneManager.LoadScene("FightScene");
        }
        else
        {
            //Show not enough of resource popup
            var energyPopup = Singleton<PopupManager>.Instance.ShowPopup<NotEnoughOfResourcePopup>();
            energyPopup.SetAsEnergy();
        }
    }

    void OnStageDisplayPressed(int stageIdentifier)
    {
        // Store identifier
        this.selectedStageIdentifier = stageIdentifier;

        // Select the relevant
        for (int iStageDisplay = 0; iStageDisplay < stageDisplays.Count; iStageDisplay++)
        {
            // Exactly the displays whose identifier matches are selected; all others are cleared.
            stageDisplays[iStageDisplay].Selected = (stageDisplays[iStageDisplay].StageIdentifier == stageIdentifier);
        }
    }

    void SetUpFight()
    {
        // Get stage manager
        var stageManager = GameManager.Get<StageManager>();

        // Set stage
        FightManager.stage = stageManager.GetGameStage(selectedStageIdentifier).StageInfo;
    }
}

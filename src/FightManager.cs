/*
 * Sets up and runs one fight scene from static fields that other code fills in before the scene
 * loads, such as the stage, the fighters and the fight type. Awake resets three rounds and builds
 * the stage and characters. Start charges energy and opens the first round, and the public methods
 * move the fight on to later rounds or to the results screen.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class FightManager : MonoBehaviour
{
    public static ScriptedFight currentFight;

    public static BoxerDefinition player;
    public static BoxerDefinition enemy;

    public static FightType fightType;

    public static StageInfo stage;

    public static RoundData[] roundsData;
    public static RoundData currentRound;
    public static int roundNumber = 0;

    [Header("References")]
    [SerializeField]
    PlayerInputs playerInputs;
    [SerializeField]
    CPUInputs cpuInputs;
    [SerializeField]
    CustomBattleGUI customBattleGUI;

    [Header("Instantiator")]
    [SerializeField]
    CharacterInstantiator characterInstantiator;

    [Header("Sounds")]
    [SerializeField]
    AudioSource peopleSound;
    [SerializeField]
    AudioSource applauseSound;
    [SerializeField]
    AudioSource bellSound;

    /// <summary>
    /// stage must already be set at this point, because its prefab is instantiated and its skybox
    /// applied before any round begins.
    /// </summary>
    private void Awake()
    {
        roundsData = new RoundData[3];
        for (int i = 0; i < roundsData.Length; i++)
            roundsData[i] = new RoundData();

        currentRound = roundsData[0];

        roundNumber = 0;

        Instantiate(stage.prefab);
        if (stage.skybox != null)
            RenderSettings.skybox = stage.skybox;
        characterInstantiator.gameObject.SetActive(true);
        characterInstantiator.SetUp();
        playerInputs.gameObject.SetActive(true);
        cpuInputs.gameObject.SetActive(true);
    }

    private void Start()
    {
        // Only these three fight types cost one energy point, and the drop is saved at once.
        if (fightType == FightType.Story || fightType == FightType.Survival || fightType == FightType.Versus)
        {
            OWDataStorage.Instance.SavedData.currentEnergy--;
            OWDataStorage.Instance.Save();
        }

        if (fightType != FightType.Tutorial)
        {
            Analytics.CustomEvent("FightStarted", new Dictionary<string, object>
            {
              { "FightMode", fightType.ToString() },
            });
            // Tutorial fights skip both the analytics event and the round start here, but the bell
            // below still rings.
            customBattleGUI.StartRound(roundNumber);
        }

         PlayBell();
    }

    public void EndFightByRounds()
    {
        PlayBell();
        customBattleGUI.BattleStats.gameObject.SetActive(true);
        customBattleGUI.BattleStats.GetComponent<Animator>().SetBool("Shown", true);
        customBattleGUI.BattleStats.GetComponent<BattleStats>().FillData(null);
    }

    public void PlayBell()
    {
        bellSound.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// roundsData has three entries and roundNumber starts at 0, so this can move to index 1 and
    /// then to index 2. A third call would index past the array and throw.
    /// </summary>
    public void StartNewRound()
    {
        roundNumber += 1;
        currentRound = roundsData[roundNumber];
        customBattleGUI.StartRound(roundNumber);
    }
}

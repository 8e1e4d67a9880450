/*
 * Runs the fight HUD for two fighters found by object name, with the left side for the playable
 * character and the right for the other. Static events from Character, AttackBehaviour,
 * HealthBehaviour and StaminaBehaviour are subscribed only while the component is enabled. They
 * update the bars, the combo and block popups and the knockout display. A knockdown starts one
 * ten-count coroutine shared by both fighters, or a tap-driven wait in the tutorial, and once both
 * fighters are up the count stops and controls return. StartRound runs a round clock that pauses
 * while the KO overlay shows; when it runs out it either ends the fight or starts a fade.
 */
using Extensions.System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomBattleGUI : MonoBehaviour
{
    public JoystickController joystick;

    /// <summary>
    /// OnKOStart stores the running countdown here so OnKOEnd can stop it. knockoutTimer is the
    /// count shown on the KO display and is reset to 0 when both fighters are up.
    /// </summary>
    public IEnumerator countdownCoroutine;
    public int knockoutTimer = 0;

    [SerializeField] private Button cameraViewButton;

    [HeaderAttribute("Left-Side Elements")]
    [SerializeField] private TextMeshProUGUI player1DebugText;
    [SerializeField] private Image player1HealthBar;
    [SerializeField] private Image player1StaminaBar;
    [SerializeField] private Image player1Portrait;
    [SerializeField] private GameObject player1PortraitKO;
    [SerializeField] private TextMeshProUGUI player1CharacterName;
    [SerializeField] private TextMeshProUGUI player1ComboAttack;
    [SerializeField] private TextMeshProUGUI player1Block;

    [HeaderAttribute("Right-Side Elements")]
    [SerializeField] private TextMeshProUGUI player2DebugText;
    [SerializeField] private Image player2HealthBar;
    [SerializeField] private Image player2StaminaBar;
    [SerializeField] private Image player2Portrait;
    [SerializeField] private GameObject player2PortraitKO;
    [SerializeField] private TextMeshProUGUI player2CharacterName;
    [SerializeField] private TextMeshProUGUI player2ComboAttack;
    [SerializeField] private TextMeshProUGUI player2Block;

    [HeaderAttribute("Round Elements")]
    [SerializeField] private TextMeshProUGUI currentRoundText;
    [SerializeField] private TextMeshProUGUI roundTimeText;
    [SerializeField] private CheerLeader[] cheerLeaders;

    [HeaderAttribute("KO Elements")]
    [SerializeField] private KoGroup koGroup;
    [SerializeField] private GameObject playerBehaviourKO;
    [SerializeField] private GameObject foeBehaviourKO;
    [SerializeField] private AudioSource speechKo;
    [SerializeField] private BattleStats battleStats;

    [HeaderAttribute("Camera Control")]
    [SerializeField] private CameraController cameraController;

    [HeaderAttribute("Misc")]
    [SerializeField] private FightManager fightManager;
    [SerializeField] private GameObject fadeTransition;

    /// <summary>
    /// counting is true while a countdown is active and blocks a second one. charactersInKO counts
    /// the fighters currently down, and the countdown ends early whenever it is 0.
    /// </summary>
    private bool counting;
    private int charactersInKO;
    private float elapsedRoundTime;

    private Character player;
    private Character enemy;
    private BoxerDefinition playerInfo;
    private BoxerDefinition enemyInfo;
    /// <summary>
    /// Seconds left in the round. StartRoundTimer counts it down, and SetRoundTime can set it from
    /// outside.
    /// </summary>
    private float currentRoundTime;

    public BattleStats BattleStats
    {
        get { return battleStats; }
    }

    public Character Player
    {
        get { return player; }
    }

    public BoxerDefinition PlayerInfo
    {
        get { return playerInfo; }
    }

    public Character Enemy
    {
        get { return enemy; }
    }

    public BoxerDefinition EnemyInfo
    {
        get { return enemyInfo; }
    }

    void Awake()
    {
        if (player1DebugText != null)
        {
            player1DebugText.gameObject.SetActive(false);
        }

        if (player2DebugText != null)
        {
            player2DebugText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fighters are found by the scene object names "Player" and "Enemy". StartSetUp reads their
    /// characterInfo, so both objects must exist with a Character component before it runs.
    /// </summary>
    void Start()
    {
        Singleton<GameManager>.Instance.SetMusicActive(OWDataStorage.Instance.SavedData.isMusicOn);

        player = GameObject.Find("Player").GetComponent<Character>();
        enemy = GameObject.Find("Enemy").GetComponent<Character>();

        playerInfo = player.characterInfo;
        enemyInfo = enemy.characterInfo;

        StartSetUp();
    }

    /// <summary>
    /// These handlers are on static events, so pairing them with OnDisable means a disabled HUD no
    /// longer gets calls.
    /// </summary>
    void OnEnable()
    {
        AttackBehaviour.ShowCombo += ShowCombo;
        Character.OnHitBlocked += OnHitBlocked;

        HealthBehaviour.OnHealthRatioChange += SetHealthBar;
        StaminaBehaviour.OnStaminaRatioChange += SetStaminaBar;

        Character.OnKOstart += OnKOStart;
        Character.OnKOend += OnKOEnd;
    }

    void OnDisable()
    {
        AttackBehaviour.ShowCombo -= ShowCombo;
        Character.OnHitBlocked -= OnHitBlocked;

        HealthBehaviour.OnHealthRatioChange -= SetHealthBar;
        StaminaBehaviour.OnStaminaRatioChange -= SetStaminaBar;

        Character.OnKOstart -= OnKOStart;
        Character.OnKOend -= OnKOEnd;
    }

    public void OnCameraButtonClicked()
    {
        // Cycles the camera through positions 0, 1 and 2; from 2 the modulo wraps back to 0.
        this.cameraController.positionNumber = (this.cameraController.positionNumber + 1) % 3;
    }

    public void OnPauseButtonClicked()
    {
        Singleton<PopupManager>.Instance.ShowPopup<PausePopup>();
    }

    public void PlaceKOHandler(float average)
    {
        koGroup.KoDisplay.HandleNormalizedPosition = average;
    }

    internal void SetRoundTime(float roundTime)
    {
        this.currentRoundTime = roundTime;
    }

    /// <summary>
    /// Puts the HUD in its pre-fight state: KO elements, cheerleaders and popups hidden, names and
    /// portraits taken from each fighter's definition, and the clock at the 40-second round start.
    /// In the tutorial the left name shows "Player" instead of the character's name.
    /// </summary>
    void StartSetUp()
    {
        koGroup.Hide();
        playerBehaviourKO.SetActive(false);
        foeBehaviourKO.SetActive(false);

        foreach (CheerLeader currentCheerLeader in cheerLeaders)
        {
            currentCheerLeader.gameObject.SetActive(false);
        }

        player1ComboAttack.gameObject.SetActive(false);
        player1Block.gameObject.SetActive(false);

        player1CharacterName.text = playerInfo.CharacterName;
        if (FightManager.fightType == FightType.Tutorial)
        {
            player1CharacterName.text = "Player";
        }
        if (player1Portrait != null)
        {
            player1Portrait.sprite = playerInfo.Portrait;
        }

        if (player1PortraitKO != null)
        {
            player1PortraitKO.SetActive(false);
        }

        player2ComboAttack.gameObject.SetActive(false);
        player2Block.gameObject.SetActive(false);

        player2CharacterName.text = enemyInfo.CharacterName;
        if (player2Portrait != null)
        {
            player2Portrait.sprite = enemyInfo.Portrait;
        }

        if (player2PortraitKO != null)
        {
            player2PortraitKO.SetActive(false);
        }

        currentRoundText.text = $"Round 1";
        roundTimeText.text = TimeToFormattedString(1.75f, 40f);

        // Falls back to the object named "Main Camera" when no camera controller was assigned in
        // the inspector.
        if (cameraController == null)
        {
            cameraController = GameObject.Find("Main Camera").GetComponent<CameraController>();
        }
    }

    /// <summary>
    /// IsPlayable picks the left bar, otherwise the right. The event value is used directly as
    /// fillAmount, which runs from 0 to 1, so it is treated as a ratio.
    /// </summary>
    void SetHealthBar(float health, Character character)
    {
        Image currentHealthBar = character.IsPlayable ? player1HealthBar : player2HealthBar;
        currentHealthBar.fillAmount = health;
    }

    void SetStaminaBar(float stamina, Character character)
    {
        Image currentStaminaBar = character.IsPlayable ? player1StaminaBar : player2StaminaBar;
        currentStaminaBar.fillAmount = stamina;
    }

    void OnRoundEnd()
    {

    }

    void OnRoundStart()
    {
        
    }

    void OnFigthEnd()
    {

    }

    /// <summary>
    /// Every knockdown updates that side's KO visuals. Only a knockdown while no count is running
    /// starts the countdown; a second fighter going down during a count shares it.
    /// </summary>
    void OnKOStart(Character character)
    {
        charactersInKO++;

        if (character.IsPlayable)
            SetUpPlayerKO();
        else
            SetUpFoeKO();

        // The coroutine field is set only when a countdown starts, so the one running is the one
        // later stopped.
        if (!counting)
        {
            // In the tutorial the countdown is created but not started, and TutorialKO waits for
            // taps instead.
            countdownCoroutine = StartCountDownKO(character);
            if (FightManager.fightType != FightType.Tutorial)
            {
                StartCoroutine(countdownCoroutine);
            }
            else
            {
                StartCoroutine(TutorialKO());
            }
        }

        counting = true;
    }

    void OnKOEnd(Character character)
    {
        // The countdown keeps running, and counts for a new knockdown, while a fighter is still down.
        counting = player.IsKO || enemy.IsKO;
        charactersInKO--;

        // The count stops only when both fighters are up, and resetting knockoutTimer makes the
        // next knockdown count from 0.
        if(!player.IsKO && !enemy.IsKO)
        {
            StopCoroutine(countdownCoroutine);
            knockoutTimer = 0;
        }

        // The revive for the side that got up runs even while the other fighter is still down;
        // PlayerRevive and EnemyRevive then keep the shared overlay visible.
        System.Action revive = character.IsPlayable ? PlayerRevive : new System.Action(EnemyRevive);
        revive();
    }

    void OnBlock()
    {
        Debug.Log("set");
    }

    /// <summary>
    /// Any language other than "en" gets the Spanish text. The combo step follows a smaller X, so
    /// step 3 gives "COMBO HIT!" followed by X3. The popup is re-shown and its Animation replays on
    /// each combo.
    /// </summary>
    void ShowCombo(Character character, ComboSystem.AttackMove skill)
    {
        TextMeshProUGUI comboAttack = character.IsPlayable ? player1ComboAttack : player2ComboAttack;
        comboAttack.text = OWDataStorage.Instance.SavedData.currentLanguage == "en" ? "COMBO HIT! <size=75%>X</size>" + skill.ComboStep : "GOLPE COMBINADO! <size=75%>x</size>" + skill.ComboStep;
        comboAttack.gameObject.SetActive(true);
        comboAttack.GetComponent<Animation>().Play();
    }

    void OnHitBlocked(Character character)
    {
        TextMeshProUGUI block = character.IsPlayable ? player1Block : player2Block;
        block.text = OWDataStorage.Instance.SavedData.currentLanguage == "en" ? "HIT BLOCKED!" : "GOLPE BLOQUEADO!";
        block.gameObject.SetActive(true);
        block.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Only the player's KO hides the joystick, so there is no input while the player is down; both
    /// KO setups lock the camera button.
    /// </summary>
    void SetUpPlayerKO()
    {
        this.koGroup.ShowAsPlayerMode();
        this.playerBehaviourKO.SetActive(true);
        this.player1PortraitKO.SetActive(true);

        this.joystick.gameObject.SetActive(false);
        if (this.cameraViewButton != null)
            this.cameraViewButton.interactable = false;
    }

    void SetUpFoeKO()
    {
        this.koGroup.ShowAsEnemyMode();
        this.foeBehaviourKO.SetActive(true);
        this.player2PortraitKO.SetActive(true);

        if (this.cameraViewButton != null)
            this.cameraViewButton.interactable = false;
    }

    /// <summary>
    /// The shared overlay and the camera button come back only if the enemy is not also down; the
    /// player's KO portrait and the joystick come back either way.
    /// </summary>
    void PlayerRevive()
    {
        if(!enemy.IsKO)
        {
            if (this.cameraViewButton != null)
                this.cameraViewButton.interactable = true;

            this.koGroup.Hide();
            this.playerBehaviourKO.SetActive(false);
        }

        this.player1PortraitKO.SetActive(false);
        this.joystick.gameObject.SetActive(true);
    }

    /// <summary>
    /// Works like PlayerRevive but leaves the joystick alone, since only the player's KO hides it.
    /// </summary>
    void EnemyRevive()
    {
        if(!player.IsKO)
        {
            if (this.cameraViewButton != null)
                this.cameraViewButton.interactable = true;

            this.koGroup.Hide();
            this.foeBehaviourKO.SetActive(false);
        }

        this.player2PortraitKO.SetActive(false);
    }

    /// <summary>
    /// Builds a seconds.hundredths string with each part wrapped in TextMeshPro monospace tags of
    /// the given em width. After ClampToPositive, 12.345 gives a whole part of 12 and a fraction of
    /// floor(0.345 * 100) = 34, shown as 12.34; 40 shows 40.00.
    /// </summary>
    string TimeToFormattedString(float spacing, float time)
    {
        time = Extensions.System.FloatExtensions.ClampToPositive(time);
        return string.Format("<mspace={0:0.0000}em>{1:0}</mspace>.<mspace={0:0.0000}em>{2:00}</mspace>", spacing, Mathf.Floor(time), Mathf.Floor((time % 1) * 100));
    }

    /// <summary>
    /// Needs a TutorialManager among this object's children and does nothing without one. It waits
    /// until the static tap count reaches the required total, then undoes the player's KO setup and
    /// clears TutorialManager.ko.
    /// </summary>
    IEnumerator TutorialKO()
    {
        TutorialManager tutorialManager = GetComponentInChildren<TutorialManager>();

        if (tutorialManager != null)
        {
            tutorialManager.CloseCenterPanel();
            yield return new WaitUntil(() => TutorialManager.tapsInKO >= TutorialManager.totalTapsForKO);

            if (this.cameraViewButton != null)
                this.cameraViewButton.interactable = true;

            this.koGroup.Hide();
            this.player1PortraitKO.SetActive(false);
            this.playerBehaviourKO.SetActive(false);
            this.joystick.gameObject.SetActive(true);
            TutorialManager.ko = false;
        }
    }

    /// <summary>
    /// Counts up once a second while anyone is down and stops quietly once all fighters are up.
    /// With sound on, the GameManager numbers clip at index knockoutTimer + 1 plays before each
    /// increment, so the first tick plays index 1 and shows "1". At 0 the text is empty.
    /// </summary>
    IEnumerator StartCountDownKO(Character character)
    {
        knockoutTimer = 0;
        koGroup.CountDownText = knockoutTimer > 0 ? knockoutTimer.ToString() : string.Empty;

        while (knockoutTimer < 10 && charactersInKO != 0)
        {
            yield return new WaitForSeconds(1f);

            if (charactersInKO == 0)
                yield break;

            if (OWDataStorage.Instance.SavedData.isSoundOn && knockoutTimer.InRange(-1, 9))
            {
                AudioClip current = Singleton<GameManager>.Instance.numbers[knockoutTimer + 1];
                AudioSource.PlayClipAtPoint(current, Vector3.zero);
            }

            knockoutTimer++;
            koGroup.CountDownText = knockoutTimer > 0 ? knockoutTimer.ToString() : string.Empty;
        }

        // When the count reaches 10 with a fighter still down, one more second passes before
        // "K.O." shows, and a fighter getting up during that second still cancels the result.
        if (charactersInKO == 0)
            yield break;

        playerBehaviourKO.SetActive(false);
        yield return new WaitForSeconds(1f);

        if (charactersInKO == 0)
            yield break;

        koGroup.CountDownText = "K.O.";
        speechKo.Play();

        // Story and survival fights save the player's remaining health as a whole percent; for
        // example, a ratio of 0.634 saves 63. Other fight types save nothing here.
        switch (FightManager.fightType)
        {
            case FightType.Story:
                OWDataStorage.Instance.SavedData.storyHealth = Mathf.RoundToInt(player.Health.CurrentHealthRatio * 100);
                break;

            case FightType.Survival:
                OWDataStorage.Instance.SavedData.survivalHealth = Mathf.RoundToInt(player.Health.CurrentHealthRatio * 100);
                break;
        }

        // The stats panel gets the downed fighter: the player when player.IsKO is true, otherwise
        // the enemy.
        battleStats.gameObject.SetActive(true);
        battleStats.GetComponent<Animator>().SetBool("Shown", true);
        battleStats.FillData(player.IsKO ? player : enemy);
    }

    /// <summary>
    /// Counts 40 seconds down by the fixed timestep once per physics step, so the clock follows
    /// physics time. It stands still while the KO group is shown.
    /// </summary>
    IEnumerator StartRoundTimer()
    {
        currentRoundTime = 40f;
        roundTimeText.text = TimeToFormattedString(1.75f, 40f);

        while (currentRoundTime > 0)
        {
            if (!koGroup.Shown)
            {
                currentRoundTime -= Time.fixedDeltaTime;
                roundTimeText.text = TimeToFormattedString(1.75f, currentRoundTime);
            }

            yield return new WaitForFixedUpdate();
        }

        currentRoundTime = 0f;
        roundTimeText.text = TimeToFormattedString(1.75f, currentRoundTime);

        // A FightManager.roundNumber of 2 or more ends the fight by rounds; earlier rounds only
        // activate the fade transition.
        if (FightManager.roundNumber >= 2)
        {
            fightManager.EndFightByRounds();
        }
        else
        {
            fadeTransition.SetActive(true);
        }
    }

    /// <summary>
    /// roundNumber is zero-based, and the label shows it plus one, so 0 shows "Round: 1".
    /// </summary>
    public void StartRound(int roundNumber)
    {
        currentRoundText.text = string.Format("Round: {0}", (roundNumber + 1));
        StartCoroutine(StartRoundTimer());
    }
}

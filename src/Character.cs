/*
 * Runs one boxer in a fight. It routes input events to the movement, attack, block and dodge
 * components and the animator, and turns hits it receives into health loss, hit reactions or
 * knockouts. Start sets up health and stamina from characterInfo, fetches child components, builds
 * the hand hitboxes and starts a coroutine that clears accumulated knockout damage every six
 * seconds. ReceiveHit adds unblocked damage to that total and calls ForceKO once it reaches a
 * quarter of maximum health plus a fight-type adjustment. ForceKO disables the downed side's
 * input, and the static EndKnockout restores it. characterInfo and Enemy must be set before Start
 * and the first Update, as CharacterInstantiator does right after creating the fighters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Extensions.System;

[RequireComponent(typeof(MovementBehaviour), typeof(Rigidbody))]
public class Character : MonoBehaviour
{
    /// <summary>
    /// Static hooks shared by every character, each called with the character concerned; they start
    /// empty so invoking needs no null check.
    /// </summary>
    public static Action<Character> OnKOstart = (a) => { };
    public static Action<Character> OnKOend = (a) => { };
    public static Action<Character> OnHitBlocked = (a) => { };

    [SerializeField] public BoxerDefinition characterInfo;
    [SerializeField] bool isPlayable = false;
    [SerializeField] int numberOfKO;
    [SerializeField] private List<Hitbox> hitboxesList = new List<Hitbox>();

    bool isBlocking;
    /// <summary>
    /// CharacterAnimator.OnGetHittedStart sets this; while it is true the move handlers pass 0
    /// instead of the input value.
    /// </summary>
    bool isReceivingHit;

    bool isKO;
    BaseInputs inputs;
    /// <summary>
    /// Unblocked damage taken since CheckForKO last cleared it, compared in ReceiveHit against
    /// knockoutDamageThreshold, which HealthSetUp sets.
    /// </summary>
    private float currentKnockoutDamage;
    private float knockoutDamageThreshold;
    private Character enemy;

    private MovementBehaviour movement;
    private AttackBehaviour attack;
    private HealthBehaviour healthBehaviour;
    private StaminaBehaviour staminaBehaviour;
    private DodgeBehaviour dodge;
    private BlockBehaviour block;
    private CharacterAnimator characterAnimator;

    public bool IsPlayable { get => isPlayable; set => isPlayable = value; }
    public bool IsBlocking { get => isBlocking; internal set => isBlocking = value; }
    public bool IsReceivingHit { get => isReceivingHit; internal set => isReceivingHit = value; }
    public int NumberOfKO { get => numberOfKO; internal set => numberOfKO = value; }
    public bool IsKO { get => isKO; internal set => isKO = value; }
    public Character Enemy { get => enemy; set => enemy = value; }

    public BaseInputs Inputs
    {
        get => inputs;

        // The old source is unsubscribed before the new one is subscribed, so handlers are never
        // attached twice; assigning null just detaches.
        set
        {
            if (inputs != null)
            {
                inputs.OnHorizontalMoveInput -= OnHorizontalMoveInputReceived;
                inputs.OnVerticalMoveInput -= OnVerticalMoveInputReceived;
                inputs.OnAttackInput -= OnAttackInputReceived;
                inputs.OnBlockStartInput -= OnBlockStartInputReceived;
                inputs.OnBlockEndInput -= OnBlockEndInputReceived;
                inputs.OnDodgeStartInput -= OnDodgeStartInputReceived;
                inputs.OnDodgeEndInput -= OnDodgeEndInputReceived;
            }

            inputs = value;

            if (inputs != null)
            {
                inputs.OnHorizontalMoveInput += OnHorizontalMoveInputReceived;
                inputs.OnVerticalMoveInput += OnVerticalMoveInputReceived;
                inputs.OnAttackInput += OnAttackInputReceived;
                inputs.OnBlockStartInput += OnBlockStartInputReceived;
                inputs.OnBlockEndInput += OnBlockEndInputReceived;
                inputs.OnDodgeStartInput += OnDodgeStartInputReceived;
                inputs.OnDodgeEndInput += OnDodgeEndInputReceived;
            }
        }
    }

    public List<Hitbox> HitboxesList { get => hitboxesList; }
    public HealthBehaviour Health { get => healthBehaviour; }
    public StaminaBehaviour Stamina { get => staminaBehaviour; }
    public MovementBehaviour Movement { get => movement; }
    public AttackBehaviour Attack { get => attack; }
    public BlockBehaviour Block { get => block; }
    public DodgeBehaviour Dodge { get => dodge; }

    void Awake()
    {

    }

    void Start()
    {
        HealthSetUp();
        StaminaSetUp();
        GetCharacterComponents();
        SetUpHitBoxes();

        StartCoroutine(CheckForKO());
    }

    void Update()
    {
        if (!isKO)
            OrientCharacter();
    }

    #region public methods

    public void ForceKO()
    {
        // Does nothing while either fighter is already down, so only one knockout runs at a time;
        // Enemy must be set.
        if (isKO == false && enemy.isKO == false)
        {
            if (OWDataStorage.Instance.SavedData.isVibrationEnabled)
                Handheld.Vibrate();

            // Clearing the total means damage from before the knockdown doesn't count toward the
            // next one.
            currentKnockoutDamage = 0;
            numberOfKO++;
            isKO = true;
            OnKOstart(this);

            // The CPU side counts an enemy knockout and stops the CPU object found by the name
            // CpuInputs; the player side disables the joystick zone and deactivates its input
            // object.
            if(isPlayable == false)
            {
                FightManager.currentRound.enemyKOnumber++;
                GameObject.Find("CpuInputs").GetComponent<CPUInputs>().StopCpu();
            }               
            else
            {
                ZenbetorInput.IsJoystickZoneEnabled = false;
                FightManager.currentRound.playerKOnumber++;
                inputs.gameObject.SetActive(false);
            }
                
            characterAnimator.KOStart();
        }
    }

    public Hitbox GetHitboxOfSide(ComboSystem.AttackSide side)
    {
        // Returns the first hitbox for that side, or null if none matches.
        return hitboxesList.Find(hitbox => hitbox.attackSide == side);
    }

    public void ReceiveHit(ComboSystem.AttackMove attack)
    {
        CheckAttackTypeForTutorial(attack);

        // Only unblocked hits add to the knockout damage. A blocked hit costs whatever block.Block
        // returns and plays the hit reaction, but it never leads to a knockdown.
        if (!isBlocking)
        {
            // Damage is the move's base damage plus the attacker's Strength, e.g. 10 + 5 = 15.
            float damageTaken = attack.CurrentAttackType.damage + enemy.characterInfo.Strength;

            // Tutorial fights never cost health; only the counters below change.
            if (FightManager.fightType != FightType.Tutorial)
                healthBehaviour.SubtractHealth(damageTaken);

            currentKnockoutDamage += damageTaken;
        }
        else
        {
            if (FightManager.fightType != FightType.Tutorial)
                healthBehaviour.SubtractHealth(block.Block(attack.CurrentAttackType.damage + enemy.characterInfo.Strength));

            if (FightManager.fightType == FightType.Tutorial && isPlayable == true)
                TutorialManager.blockedHit = true;

            OnHitBlocked.Invoke(this);
        }

        // diff shifts the knockout threshold. With prestige 3 and one earlier knockout, diff = 3·2
        // − 1·3 = 3, so at 200 max health a knockdown needs 50 + 3 = 53 damage. Any other fight
        // type leaves diff at 0.
        if (FightManager.fightType != FightType.Tutorial)
        {
            int diff=0;
            switch (FightManager.fightType)
            {
                case FightType.Versus:
                case FightType.Story:
                    diff = OWDataStorage.Instance.SavedData.prestige * 2 - numberOfKO * 3;
                    break;
                case FightType.Survival:
                    diff =  OWDataStorage.Instance.SavedData.survivalCombatIndex*2- numberOfKO * 3;
                    break;
            }

            // A blocked hit always plays the reaction; an unblocked one knocks out once the
            // six-second total reaches threshold + diff.
            if (isBlocking || currentKnockoutDamage < knockoutDamageThreshold + diff)
            {
                characterAnimator.OnGetHittedStart();
            }
            else
            {
                ForceKO();
            }
        }
        else
        {
            // In the tutorial only the player's character reacts, and TutorialManager.ko decides
            // between a reaction and a knockout.
            if( isPlayable == true )
            {
                if(TutorialManager.ko == false)
                    characterAnimator.OnGetHittedStart();
                else
                    ForceKO();
            }
        }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Each collider is created and then switched off right away, so a hand starts inactive until
    /// EnableCollider is called on its hitbox.
    /// </summary>
    public void SetUpHitBoxes()
    {
        foreach (var hitbox in hitboxesList)
        {
            hitbox.CreateCollider(this);
            hitbox.DisableCollider();
        }
    }

    private void GetCharacterComponents()
    {
        // GetComponentInChildren returns the first match, including one on this object, so the
        // animator instantiated as a child is found here.
        attack = gameObject.GetComponentInChildren<AttackBehaviour>();
        movement = gameObject.GetComponentInChildren<MovementBehaviour>();

        // Only the player gets the agility bonus: Agility 4 adds 0.6 to the move speed.
        if (isPlayable)
            movement.MoveSpeed += 0.15f * characterInfo.Agility;

        characterAnimator = gameObject.GetComponentInChildren<CharacterAnimator>();
        block = gameObject.GetComponentInChildren<BlockBehaviour>();
        dodge = gameObject.GetComponentInChildren<DodgeBehaviour>();
    }

    private void HealthSetUp()
    {
        healthBehaviour = gameObject.GetComponentInChildren<HealthBehaviour>();
        // Only the enemy gets bonus health: prestige × 40 in Versus and Story, or
        // survivalCombatIndex × 20 in Survival. With prestige 2 that adds 80; the player's bonus
        // stays 0.
        float extraHealEnemy=0;
        float extraHealPlayer = 0;
        OWPersistentData currentData = OWDataStorage.Instance.SavedData;
        switch (FightManager.fightType)
        {
            case FightType.Versus:
                extraHealEnemy = currentData.prestige * 40;
                break;
            case FightType.Story:
                extraHealEnemy = currentData.prestige * 40;
                break;
            case FightType.Survival:
                extraHealEnemy = currentData.survivalCombatIndex * 20;
                break;
        }

        if (healthBehaviour != null)
        {
            if (isPlayable == false)
            {
                healthBehaviour.MaximumHealth = characterInfo.MaximumHealth+ extraHealEnemy;
            }
            else
            {
                healthBehaviour.MaximumHealth = characterInfo.MaximumHealth+ extraHealPlayer;
            }
                
            healthBehaviour.CurrentHealth = healthBehaviour.MaximumHealth;

            if (FightManager.fightType == FightType.Survival && isPlayable == true)
            {
                
                // A Survival player starts at a percentage of maximum health: a survivalHealth of
                // 60 gives 0.6 × max.
                healthBehaviour.CurrentHealth = healthBehaviour.CurrentHealth * (currentData.survivalHealth.ToFloat() / 100);
            }
                

            healthBehaviour.RegenerationPerSecond = characterInfo.HealthRegeneration;

            // A quarter of maximum health: 400 health gives a 100 damage threshold before diff.
            knockoutDamageThreshold = 0.25f * healthBehaviour.MaximumHealth;

            // Death is routed through OnDie, so it ends in the same knockout flow.
            healthBehaviour.OnDie += OnDie;
        }
        else
        {
            Debug.LogWarning("You should attach HealthBehaviour to character: " + name);
        }
    }

    private void StaminaSetUp()
    {
        staminaBehaviour = gameObject.GetComponentInChildren<StaminaBehaviour>();

        if (staminaBehaviour != null)
        {
            // Stamina starts full at the definition's maximum.
            staminaBehaviour.MaximumStamina = characterInfo.MaximumStamina;
            staminaBehaviour.SetStamina(characterInfo.MaximumStamina);

            staminaBehaviour.RegenerationPerSecond = characterInfo.StaminaRegeneration;
        }
        else
        {
            Debug.LogWarning("You should attach StaminaBehaviour to character: " + name);
        }
    }

    /// <summary>
    /// Tallies the moves landing on this character in the tutorial by type, and splits hooks by
    /// side.
    /// </summary>
    private void CheckAttackTypeForTutorial(ComboSystem.AttackMove attackToCkeck)
    {
        if(FightManager.fightType == FightType.Tutorial)
        {
            switch (attackToCkeck.AttackType)
            {
                case ComboSystem.AttackType.Jab:
                    TutorialManager.jabs += 1;
                    break;
                case ComboSystem.AttackType.Hook:
                    if(attackToCkeck.AttackSide == ComboSystem.AttackSide.Left)
                        TutorialManager.leftCrochettes += 1;
                    else
                        TutorialManager.rightCrochettes += 1;
                    break;
                case ComboSystem.AttackType.Uppercut:
                    TutorialManager.uppercuts += 1;
                    break;
            }

           
        }
        
    }

    #endregion

    #region behaviours

    void OnDie()
    {
        // ForceKO increments this, so a knockout from death that goes through leaves the count at
        // 5.
        numberOfKO = 4;
        ForceKO();
    }

    #endregion

    #region input handlers

    void OnHorizontalMoveInputReceived(float value)
    {
        // Movement and animation get the same value, 0 while an attack or hit reaction runs, so
        // the visuals never drift from the motion.
        Movement.MoveHorizontal
            (attack.IsAttackInProgress || IsReceivingHit ? 0 : value);

        characterAnimator.MoveHorizontal
           (attack.IsAttackInProgress || IsReceivingHit ? 0 : value);
    }

    void OnVerticalMoveInputReceived(float value)
    {
        Movement.MoveVertical
            (attack.IsAttackInProgress || IsReceivingHit ? 0 : value);

        characterAnimator.MoveVertical
           (attack.IsAttackInProgress || IsReceivingHit ? 0 : value);
    }

    void OnAttackInputReceived(ComboSystem.AttackSide side, ComboSystem.AttackType type)
    {
        // A new punch is ignored until the current one ends.
        if (attack.IsAttackInProgress)
            return;

        switch (side)
        {
            case ComboSystem.AttackSide.Left:
                attack.LastSkill = attack.CurrentLeftAttack;
                break;
            case ComboSystem.AttackSide.Right:
                attack.LastSkill = attack.CurrentRightAttack;
                break;
        }

        switch (type)
        {
            case ComboSystem.AttackType.Jab:
                // This writes the chosen type info onto the shared left or right move object, so
                // it stays on that move for later calls.
                attack.LastSkill.CurrentAttackType = attack.LastSkill.JabInfo;
                break;
            case ComboSystem.AttackType.Hook:
                attack.LastSkill.CurrentAttackType = attack.LastSkill.HookInfo;
                break;
            case ComboSystem.AttackType.Uppercut:
                attack.LastSkill.CurrentAttackType = attack.LastSkill.UppercutInfo;
                break;
        }

        attack.LastSkill.AttackType = type;

        // Without enough stamina nothing starts, but LastSkill and its type have already been
        // changed above.
        if (staminaBehaviour.CurrentStamina >= attack.LastSkill.CurrentAttackType.staminaCost)
        {
            attack.AttackStart(attack.LastSkill);
            characterAnimator.Attack(attack.LastSkill);
            if (FightManager.fightType != FightType.Tutorial)
            {
                // Outside the tutorial, each punch that starts counts as thrown for the round,
                // whether or not it lands.
                if (IsPlayable)
                    FightManager.currentRound.playerTotalHits += 1;
                else
                    FightManager.currentRound.enemyTotalHits += 1;
            }
        }
    }

    public void OnAttackEnded(ComboSystem.AttackSide side)
    {
        // Ends the current left or right move, chosen by the side given.
        attack.AttackEnd(side == ComboSystem.AttackSide.Left ?
            attack.CurrentLeftAttack : attack.CurrentRightAttack);
    }

    void OnBlockStartInputReceived()
    {
        // ReceiveHit reads this flag to decide between blocked and unblocked damage.
        isBlocking = true;
        characterAnimator.BlockStart();
    }

    void OnBlockEndInputReceived()
    {
        isBlocking = false;
        characterAnimator.BlockEnd();
    }

    void OnDodgeStartInputReceived()
    {
        movement.Dodge();
        characterAnimator.Dodge();

        if(FightManager.fightType == FightType.Tutorial)
        {
            TutorialManager.dodge = true;
        }
    }

    void OnDodgeEndInputReceived()
    {
        
    }
    #endregion

    /// <summary>
    /// Turns toward the enemy in the horizontal plane only, since the height difference is zeroed
    /// before LookRotation. Slerp with t = deltaTime × 2 eases the turn: at 60 fps each frame moves
    /// about 3% of the remaining angle.
    /// </summary>
    void OrientCharacter()
    {
        var dir = enemy.transform.position - transform.position;
        dir.y = 0;

        var q = Quaternion.LookRotation(dir);
        transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * 2);
    }

    IEnumerator CheckForKO()
    {
        // Clears the total on the first run and then every six seconds, so a knockout needs the
        // threshold damage within one window.
        while (true)
        {
            currentKnockoutDamage = 0;
            yield return new WaitForSeconds(6f);
        }
    }

    /// <summary>
    /// This is static, so callers pass the character to revive. It restarts the CPU whichever side
    /// was down, reactivates that side's input object, and needs that character's Inputs to be set.
    /// </summary>
    public static void EndKnockout(Character character)
    {
        if (character.IsPlayable == true)
        {
            ZenbetorInput.IsJoystickZoneEnabled = true;            
        }
        character.isKO = false;
        character.characterAnimator.KOEnd();

        GameObject.Find("CpuInputs").GetComponent<CPUInputs>().StartCpu();
        character.inputs.gameObject.SetActive(true);        
        OnKOend(character);
    }
}

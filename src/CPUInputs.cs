/*
 * Plays a boxer by computer through the same BaseInputs calls a player sends. CpuSequence loops at
 * random intervals around timeBetweenActions. Each tick it issues a command for the current
 * stance, and once timeBetweenStateChange has passed it repicks the stance from stamina,
 * aggressiveness, repetition and the health gap. Commands set target move speeds, which Update
 * eases toward and sends every frame. They also fire attacks directly or start timed block and
 * dodge coroutines. controlledCharacter and foeCharacter must both be set, since every command
 * reads them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CPUInputs : BaseInputs
{
    [Header("Character references")]
    public Character controlledCharacter;
    public Character foeCharacter;

    [Header("Behaviour parameters")]
    [Range(0.1f, 0.5f), Tooltip("Time that must elapse before thinking about changing the stance.")]
    public float timeBetweenStateChange;
    [Range(0.1f, 0.5f), Tooltip("Time that must elapse between actions in a given stance.")]
    public float timeBetweenActions;
    [Space]
    [Range(0, 1), Tooltip("How often the IA aquires an attacking stance.")]
    public float aggresivityLevel;
    [Range(0, 1), Tooltip("How IA will prefer blocking instead of dodging when defending.")]
    public float blockWeight;
    [Range(0, 1), Tooltip("How strongly the IA cares about health difference between him and his foe in terms of aggresiveness.")]
    public float competitiveness;
    [Range(0, 1), Tooltip("How strongly the IA maintains a given decision.")]
    public float stubbornness;

    [Header("Distance definition")]
    public float nearDistanceThreshold = 1.25f;
    public float farDistanceThreshold = 2.5f;

    [Header("Health levels")]
    public float lowHealthThreshold = 0.25f;
    public float highHealthThreshold = 0.75f;

    [Header("Stamina levels")]
    public float lowStaminaThreshold = 0.25f;
    public float highStaminaThreshold = 0.75f;

    [Header("Debug")]
    public Text debugText;

    public enum CpuStance
    {
        Attacking,
        Defending,
        Disengaging
    }

    public enum DistanceLevel
    {
        Near,
        Medium,
        Far
    }

    public enum ValueLevel
    {
        Low,
        Medium,
        High
    }

    public bool IsCpuActive { get { return isCpuActive; } }

    private bool isCpuActive;
    private CpuStance currentStance = CpuStance.Defending;
    /// <summary>
    /// The repetition offset can push this below 0 or above 1; Update clamps it only for the debug
    /// display.
    /// </summary>
    private float attackingChance;
    /// <summary>
    /// Starts at 1, grows by 0.1 for each repeated stance pick and drops to 0 on a change. The
    /// longer a stance lasts, the harder CalculateAttackStanceChance pushes toward the other one.
    /// </summary>
    private float repeatingStancesOffset = 1;
    private float currentHorizontalSpeed;
    private float currentHorizontalDelta;
    private float targetHorizontalSpeed;
    private float currentVerticalSpeed;
    private float currentVerticalDelta;
    private float targetVerticalSpeed;
    private Coroutine blockSequence;
    private Coroutine dodgeSequence;

    private void Start()
    {
        StartCpu();
    }

    private void OnDisable()
    {
        targetVerticalSpeed = 0;
        targetHorizontalSpeed = 0;
        SendHorizontalMoveInput(0);
        SendVerticalMoveInput(0);
    }

    private void Update()
    {
        // While stopped, the speeds drop straight to zero; easing with a 0.5 s smoothing time
        // applies only while active.
        if (!isCpuActive)
        {
            currentHorizontalSpeed = 0;
            currentVerticalSpeed = 0;
        }
        else
        {
            currentHorizontalSpeed = Mathf.SmoothDamp(currentHorizontalSpeed, targetHorizontalSpeed, ref currentHorizontalDelta, 0.5f);
            currentVerticalSpeed = Mathf.SmoothDamp(currentVerticalSpeed, targetVerticalSpeed, ref currentVerticalDelta, 0.5f);
        }

        SendHorizontalMoveInput(currentHorizontalSpeed);
        SendVerticalMoveInput(currentVerticalSpeed);

        if(debugText != null)
        {
            debugText.text = string.Format("Cpu active: {0}\nCurrent stance: {1}\nHor. speed: {2:0.00}\nVert. speed: {3:0.00}\nAttack chance: {4:0}%", IsCpuActive, currentStance, currentHorizontalSpeed, currentVerticalSpeed, Mathf.Clamp01(attackingChance) * 100);
        }
    }

    public void StartCpu()
    {
        // StartCoroutine runs CpuSequence up to its first yield before returning, which sets
        // isCpuActive, so a second call while running starts no second loop.
        if (!isCpuActive)
        {
            StartCoroutine(CpuSequence());
        }
    }

    public void StopCpu()
    {
        isCpuActive = false;
        // This also stops any block or dodge coroutine in flight, so a block it holds is ended here.
        StopAllCoroutines();
        if (controlledCharacter.IsBlocking)
            SendBlockEndInput();
    }

    private void CheckAndIssueCommand()
    {
        switch (currentStance)
        {
            case CpuStance.Attacking:
                AttackingStanceCommand();
                break;
            case CpuStance.Defending:
                DefendingStanceCommand();
                break;
            case CpuStance.Disengaging:
                RestingStanceCommand();
                break;
            default:
                break;
        }
    }

    private void AttackingStanceCommand()
    {
        var distance = GetCurrentDistance();

        // Outside near range the CPU closes in with full positive vertical input and random
        // sideways drift. In range it throws one attack per tick and stops closing.
        if (distance == DistanceLevel.Medium || distance == DistanceLevel.Far)
        {
            targetHorizontalSpeed = NextGaussianRanged(-0.75f, 0.75f);
            targetVerticalSpeed = 1;
        }
        else
        {
            // The integer Random.Range excludes 3, so the type is one of AttackType's first three
            // values, each equally likely.
            var side = (Chance(0.5f)) ? ComboSystem.AttackSide.Left : ComboSystem.AttackSide.Right;
            var type = (ComboSystem.AttackType)Random.Range(0, 3);
            SendAttackInput(side, type);
            
            targetHorizontalSpeed = NextGaussianRanged(-0.75f, 0.75f);
            targetVerticalSpeed = 0;
        }
    }

    private void DefendingStanceCommand()
    {
        var distance = GetCurrentDistance();

        if (distance == DistanceLevel.Near)
        {
            // Near the foe, vertical movement has mean -0.5, leaning away. The CPU then blocks
            // with probability blockWeight and otherwise dodges.
            targetHorizontalSpeed = NextGaussianRanged(-1, 1);
            targetVerticalSpeed = NextGaussianRanged(-1, 0);

            if (Chance(blockWeight))
            {
                // The Gaussian is unbounded, so the hold time can exceed timeBetweenActions or go
                // negative; a non-positive wait ends the block on the next frame. A hold still
                // running is replaced, so its end input cannot cut the new hold short.
                if (blockSequence != null)
                    StopCoroutine(blockSequence);
                // Example with timeBetweenActions 0.3: the subtracted Gaussian has mean 0.075 and
                // sigma 0.075, so the hold averages 0.225 s and mostly lies between 0.15 and 0.3
                // s.
                blockSequence = StartCoroutine(BlockSequence(timeBetweenActions - NextGaussianRanged(0, timeBetweenActions * 0.5f)));
            }
            else
            {
                if (dodgeSequence != null)
                    StopCoroutine(dodgeSequence);
                dodgeSequence = StartCoroutine(DodgeSequence(timeBetweenActions - NextGaussianRanged(0, timeBetweenActions * 0.5f)));
            }
        }
        else if (distance == DistanceLevel.Medium)
        {
            targetHorizontalSpeed = NextGaussianRanged(-1, 1);
            targetVerticalSpeed = NextGaussianRanged(-0.5f, 0.5f);
        }
        else
        {
            // Far away the vertical mean is +0.5, so a defending CPU drifts back toward the foe;
            // at medium range vertical movement averages zero.
            targetHorizontalSpeed = NextGaussianRanged(-1, 1);
            targetVerticalSpeed = NextGaussianRanged(0, 1);
        }
    }

    private void RestingStanceCommand()
    {
        var distance = GetCurrentDistance();

        // Disengaging backs off at full negative vertical input until far. Then it mostly stands
        // still, with a 20% chance per tick of a sideways drift.
        if (distance == DistanceLevel.Near || distance == DistanceLevel.Medium)
        {
            targetHorizontalSpeed = NextGaussianRanged(-0.25f, 0.25f);
            targetVerticalSpeed = -1;
        }
        else
        {
            targetHorizontalSpeed = (Chance(0.2f)) ? NextGaussianRanged(-0.5f, 0.5f) : 0;
            targetVerticalSpeed = 0;
        }
    }

    private void CheckAndChangeStance()
    {
        var previousStance = currentStance;
        var stamina = GetCurrentStamina();

        // Low stamina overrides every other factor and forces Disengaging, with no roll.
        if (stamina == ValueLevel.Low)
        {
            currentStance = CpuStance.Disengaging;
        }
        else
        {
            CalculateAttackStanceChance(previousStance);
            // The roll adds Gaussian noise of mean 0 and sigma 0.25 to the computed chance.
            currentStance = (Chance(attackingChance + NextGaussianRanged(-0.25f, 0.25f))) ? CpuStance.Attacking : CpuStance.Defending;
        }

        if (previousStance == currentStance)
        {
            repeatingStancesOffset += 0.1f;
        }
        else
        {
            repeatingStancesOffset = 0;
        }
    }

    private void CalculateAttackStanceChance(CpuStance previousStance)
    {
        // Base value is defined aggresiveness
        attackingChance = aggresivityLevel;

        // Add offset to aggresiveness value if previous state is repeted, based on stubbornness
        if (previousStance == CpuStance.Attacking)
        {
            // Example with aggresivityLevel 0.5 and stubbornness 0.5: after Defending repeats with
            // offset 1 the chance becomes 1, and after Attacking with offset 0.2 it becomes 0.4.
            // Stubbornness 1 cancels this, and a previous Disengaging stance adds nothing.
            attackingChance -= repeatingStancesOffset * (1 - stubbornness);
        }

        if (previousStance == CpuStance.Defending)
        {
            attackingChance += repeatingStancesOffset * (1 - stubbornness);
        }

        // Calculate effect of current health advantage on aggresiviness calculation, based on competitiveness
        var disadvantage = 1 - ((GetCurrentAdvantage() + 1) * 0.5f);
        // The more behind and competitive the CPU is, the closer the chance is pulled to 1.
        // Example: chance 0.3, competitiveness 0.8, disadvantage 0.5 gives Lerp(0.3, 1, 0.4) = 0.58.
        attackingChance = Mathf.Lerp(attackingChance, 1, competitiveness * disadvantage);
    }

    private DistanceLevel GetCurrentDistance()
    {
        var distance = Vector3.Distance(controlledCharacter.transform.position, foeCharacter.transform.position);
        // Comparisons are strict, so a distance exactly at a threshold falls in the farther level:
        // with the defaults, 1.25 is Medium and 2.5 is Far.
        return (distance < nearDistanceThreshold) ? DistanceLevel.Near : (distance < farDistanceThreshold) ? DistanceLevel.Medium : DistanceLevel.Far;
    }

    private ValueLevel GetCurrentHealth()
    {
        var health = controlledCharacter.GetComponent<HealthBehaviour>();

        if (health != null)
        {
            return (health.CurrentHealthRatio < lowHealthThreshold) ? ValueLevel.Low : (health.CurrentHealthRatio < highHealthThreshold) ? ValueLevel.Medium : ValueLevel.High;
        }
        else
        {
            return ValueLevel.Medium;
        }
    }

    private ValueLevel GetFoeHealth()
    {
        var health = foeCharacter.GetComponent<HealthBehaviour>();

        if (health != null)
        {
            return (health.CurrentHealthRatio < lowHealthThreshold) ? ValueLevel.Low : (health.CurrentHealthRatio < highHealthThreshold) ? ValueLevel.Medium : ValueLevel.High;
        }
        else
        {
            return ValueLevel.Medium;
        }
    }

    private ValueLevel GetCurrentHealthDifference()
    {
        var current = GetCurrentHealth();
        var foe = GetFoeHealth();

        // Relies on the default enum numbering Low 0, Medium 1, High 2. The absolute gap maps to
        // Low for equal levels, Medium for one apart and High for two apart, so High against Low
        // gives High.
        return (ValueLevel)Mathf.Abs((int)current - (int)foe);
    }

    private float GetCurrentAdvantage()
    {
        var health = controlledCharacter.GetComponent<HealthBehaviour>();
        var foe = foeCharacter.GetComponent<HealthBehaviour>();

        if (health != null && foe != null)
        {
            return health.CurrentHealthRatio - foe.CurrentHealthRatio;
        }
        else
        {
            // If either character lacks HealthBehaviour the fight counts as even, which gives a
            // 0.5 disadvantage.
            return 0;
        }
    }

    private ValueLevel GetCurrentStamina()
    {
        var stamina = controlledCharacter.GetComponent<StaminaBehaviour>();

        if (stamina != null)
        {
            return (stamina.CurrentStaminaRatio < lowStaminaThreshold) ? ValueLevel.Low : (stamina.CurrentStaminaRatio < highStaminaThreshold) ? ValueLevel.Medium : ValueLevel.High;
        }
        else
        {
            // Without StaminaBehaviour the level is Medium, so the CPU never disengages for
            // stamina.
            return ValueLevel.Medium;
        }
    }

    private static bool Chance(float chance)
    {
        // Random.value lies in 0..1, so a chance of 0 or below never passes and any chance above 1
        // always does.
        return Random.value < chance;
    }

    /// <summary>
    /// Gaussian random function utility
    /// </summary>
    /// <param name="mu"> Mean </param>
    private static float NextGaussian(float mu = 0, float sigma = 1)
    {
        // u1 is kept above 0, where Log would return -infinity and the result be infinite.
        var u1 = Random.Range(float.Epsilon, 1f);
        var u2 = Random.value;

        // Box-Muller transform.
        var r = Mathf.Sqrt(-2 * Mathf.Log(u1)) * Mathf.Sin(2 * Mathf.PI * u2);

        return mu + sigma * r;
    }

    /// <summary>
    /// Gaussian random function utility, between min and max values
    /// </summary>
    public static float NextGaussianRanged(float min, float max)
    {
        // The mean is the midpoint and sigma half the width, so argument order does not matter and
        // about a third of draws land outside the range. For example, -0.75 and 0.75 give mean 0
        // and sigma 0.75, and equal bounds return that value.
        return (max > min) ? NextGaussian((min + max) * 0.5f, (max - min) * 0.5f) : NextGaussian((min + max) * 0.5f, (min - max) * 0.5f);
    }

    private IEnumerator CpuSequence()
    {
        isCpuActive = true;

        // Set at the start, so the first stance pick waits timeBetweenStateChange and the commands
        // before it use the initial Defending stance.
        var lastStanceChange = Time.time;
        while (isCpuActive)
        {
            // A disabled CPU issues no commands; the loop goes on, so it acts again once enabled.
            if (enabled)
                CheckAndIssueCommand();

            // lastStanceChange holds when the stance was last picked, so a new pick comes once
            // timeBetweenStateChange seconds have passed, however many ticks that takes.
            if(Time.time - lastStanceChange > timeBetweenStateChange)
            {
                lastStanceChange = Time.time;
                CheckAndChangeStance();
            }

            // Mean and sigma both equal timeBetweenActions, so with 0.3 the wait mostly falls
            // between 0 and 0.6 s, and a non-positive draw resumes on the next frame.
            yield return new WaitForSeconds(NextGaussian(timeBetweenActions, timeBetweenActions));
        }
    }

    private IEnumerator BlockSequence(float time)
    {
        SendBlockStartInput();

        yield return new WaitForSeconds(time);

        SendBlockEndInput();
    }

    private IEnumerator DodgeSequence(float time)
    {
        SendDodgeStartInput();

        yield return new WaitForSeconds(time);

        SendDodgeEndInput();
    }
}

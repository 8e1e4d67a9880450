/*
 * Runs a character's attack moves as timed coroutines and tracks which move each side, left or
 * right, will perform next through a combo tree. Start reads the main left and right moves from
 * the character's combo tree. AttackStart checks the busy flag and stamina, then starts Attack.
 * Attack spends stamina, enables that side's hitbox after the move's delay, disables it after its
 * duration, then opens a combo window in which the current moves become the move's follow-ups. The
 * defaults return when the window expires. ShowCombo is a static hook that AttackHitDetector
 * raises after a successful hit.
 */
using ComboSystem;
using System.Collections;
using UnityEngine;

public class AttackBehaviour : MonoBehaviour
{
    /// <summary>
    /// On attack successful, set UI with combo strikes. In Character param the one who attacked.
    /// </summary>
    public static System.Action<Character, AttackMove> ShowCombo = (a, b) => { };

    //============================================================================================================//

    [SerializeField]
    private AttackMove currentLeftAttack = null;
    /// <summary>
    /// Both current attack fields are serialized so they appear in the Inspector, but Start
    /// overwrites them with the combo tree's main moves.
    /// </summary>
    [SerializeField]
    private AttackMove currentRightAttack = null;

    /// <summary>
    /// Found in children during Start; every other method uses it, so AttackStart must not be
    /// called before Start has run.
    /// </summary>
    private Character character = null;
    private bool isAttackInProgress = false;
    /// <summary>
    /// True only between the end of an attack's active phase and the end of its combo window.
    /// </summary>
    private bool comboAvailable = false;

    private AttackMove defaultLeftAttack = null;
    private AttackMove defaultRightAttack = null;
    /// <summary>
    /// AttackHitDetector reads this to decide which move a hit applies; this class never assigns
    /// it, only the LastSkill setter does.
    /// </summary>
    private AttackMove lastUsedSkill = null;
    /// <summary>
    /// Holds the running Attack coroutine so that a new attack can stop the previous one's pending
    /// combo reset.
    /// </summary>
    private Coroutine attackCoroutine = null;

    //============================================================================================================//

    public bool IsAttackInProgress
    {
        get
        {
            return isAttackInProgress;
        }
    }

    public AttackMove CurrentLeftAttack
    {
        get
        {
            return currentLeftAttack;
        }
    }

    public AttackMove CurrentRightAttack
    {
        get
        {
            return currentRightAttack;
        }
    }

    public AttackMove DefaultLeftAttack
    {
        get
        {
            return defaultLeftAttack;
        }
    }

    public AttackMove DefaultRightAttack
    {
        get
        {
            return defaultRightAttack;
        }
    }

    public AttackMove LastSkill
    {
        get
        {
            return lastUsedSkill;
        }
        set
        {
            lastUsedSkill = value;
        }
    }

    //============================================================================================================//

    private void Start()
    {
        character = GetComponentInChildren<Character>();

        // These main moves become the defaults that RestoreDefaultAttacks brings back after every
        // combo window.
        defaultLeftAttack = character.characterInfo.ComboTree.mainLeftAttack;
        defaultRightAttack = character.characterInfo.ComboTree.mainRightAttack;

        currentLeftAttack = defaultLeftAttack;
        currentRightAttack = defaultRightAttack;
    }

    /// <summary>
    /// A side whose follow-up is null keeps its current move. Since AttackStart has just reset both
    /// sides, a move that links only to a right follow-up leaves the left side on its default.
    /// </summary>
    private void SetNewComboAttacks(AttackMove skill)
    {
        if (skill.NextLeftAttack != null)
        {
            currentLeftAttack = skill.NextLeftAttack;
        }

        if (skill.NextRightAttack != null)
        {
            currentRightAttack = skill.NextRightAttack;
        }
    }

    private void RestoreDefaultAttacks()
    {
        currentLeftAttack = defaultLeftAttack;
        currentRightAttack = defaultRightAttack;
    }

    //============================================================================================================//

    public void AttackStart(AttackMove skill)
    {
        // An attack is ignored silently while another is running or when stamina is below the
        // cost; for example, 8 stamina against a cost of 10 does nothing.
        if (!isAttackInProgress && character.Stamina.CurrentStamina >= skill.CurrentAttackType.staminaCost)
        {
            isAttackInProgress = true;
            // An earlier attack still waiting out its combo window is stopped and its reset to the
            // main attacks done now, so the reset cannot wipe this attack's follow-up moves later.
            if (attackCoroutine != null)
                StopCoroutine(attackCoroutine);
            RestoreDefaultAttacks();
            // The skill argument is fixed before the reset, so resetting the current moves does
            // not change which move is performed; Attack then applies that skill's follow-ups.
            attackCoroutine = StartCoroutine(Attack(skill));
        }
    }

    public void AttackEnd(AttackMove skill)
    {
    }

    //============================================================================================================//

    private IEnumerator Attack(AttackMove skill)
    {
        // StartCoroutine runs this up to the first yield at once, so stamina is spent in the same
        // frame as the check in AttackStart.
        character.Stamina.SubtractStamina(skill.CurrentAttackType.staminaCost);

        float delay = skill.CurrentAttackType.delay;
        float duration = skill.CurrentAttackType.duration;
        float comboLinkTime = skill.CurrentAttackType.comboTime;

        var hitbox = character.GetHitboxOfSide(skill.AttackSide);
        // Timeline example: delay 0.2, duration 0.3 and comboTime 0.5 give a hitbox live from 0.2
        // s to 0.5 s and follow-ups offered until 1.0 s.
        yield return new WaitForSeconds(delay);
        hitbox.EnableCollider();

        yield return new WaitForSeconds(duration);
        hitbox.DisableCollider();

        character.OnAttackEnded(skill.AttackSide);

        // Cleared before the combo window so a follow-up attack can start during it;
        // AttackHitDetector counts hits only while this flag is true.
        isAttackInProgress = false;

        comboAvailable = true;
        SetNewComboAttacks(skill);
        yield return new WaitForSeconds(comboLinkTime);
        // Once comboTime has passed with no newer attack, both sides go back to the combo tree's
        // main attacks.
        RestoreDefaultAttacks();
        comboAvailable = false;
    }
}

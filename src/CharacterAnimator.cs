/*
 * Drives the character's Animator for Character. Movement input becomes axis floats, block and
 * knockout become bools plus the weight of layer 1, and attacks, dodges and hits become triggers.
 * On Awake it wraps the existing controller in an AnimatorOverrideController, so each attack can
 * swap in its own clip at runtime.
 */
using UnityEngine;

public class CharacterAnimator : MonoBehaviour
{
    protected AnimationClipOverrides clipOverrides;

    Animator animator;
	AnimatorOverrideController animatorOverrideController;

	void Awake()
	{
		InitializeAnimator();
	}
						
	void InitializeAnimator()
	{
		animator = GetComponent<Animator>();

		// The override controller is built from the current controller and then replaces it, so
		// later clip swaps affect this Animator.
		animatorOverrideController = 
			new AnimatorOverrideController(animator.runtimeAnimatorController);
		animator.runtimeAnimatorController = animatorOverrideController;

		clipOverrides = 
			new AnimationClipOverrides(animatorOverrideController.overridesCount);
		animatorOverrideController.GetOverrides(clipOverrides);
	}

	public void MoveHorizontal(float horizontalAxis)
	{
		if (animator != null)
		{
			// The input is scaled down before it reaches the blend parameter: an input of 1
			// becomes about 0.67.
			animator.SetFloat("HorizontalAxis", horizontalAxis/1.5f);
		}
	}

	public void MoveVertical(float verticalAxis)
	{
		if (animator != null)
		{
			animator.SetFloat("VerticalAxis", verticalAxis/1.5f);
		}
	}

	public void Attack(ComboSystem.AttackMove attackInfo)
	{
		// Every attack plays through the clip slot named JabL, so its clip is replaced by the
		// move's clip before the trigger fires.
		clipOverrides["JabL"] = attackInfo.CurrentAttackType.clip;
		animatorOverrideController.ApplyOverrides(clipOverrides);

		animator.SetTrigger("Attack");
	}

	public void BlockStart()
	{
		animator.SetBool("Block", true);
		// Layer 1 has weight only while blocking; a knockout and a hit reaction also set it to 0.
		animator.SetLayerWeight(1, 1);
	}

	public void KOStart()
	{
		animator.SetBool("Knock out", true);
		animator.SetLayerWeight(1, 0);
	}

	public void KOEnd()
	{
		animator.SetBool("Knock out", false);
	}

	public void BlockEnd()
	{
		animator.SetBool("Block", false);
		animator.SetLayerWeight(1, 0);
	}

	public void Dodge()
	{
		animator.SetTrigger("Dodge");
	}

	public void OnGetHittedStart()
	{
		animator.SetTrigger("Hitted");
		animator.SetLayerWeight(1, 0f);
        // Marks the parent Character as reacting, which zeroes its movement input.
        GetComponentInParent<Character>().IsReceivingHit = true;
	}
}

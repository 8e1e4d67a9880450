/*
 * Ends a hit reaction on the Character found on or above the animator by clearing IsReceivingHit.
 * While the Block parameter is set, it also restores layer 1's weight.
 */
using UnityEngine;

public class HitReactEnterExit : StateMachineBehaviour
{
    private float timer = 0;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        timer += Time.deltaTime;

        // Fires once time in the state passes length / 1.1, for example 1.0 s into a 1.1 s clip,
        // then restarts the count.
        if (timer > stateInfo.length / 1.1f)
        {
            if (animator.GetBool("Block"))
            {
                animator.SetLayerWeight(1, 1);
            }

            animator.GetComponentInParent<Character>().IsReceivingHit = false;
            timer = 0;
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The next hit reaction starts its timer from zero.
        timer = 0;
        if (animator.GetBool("Block"))
        {
            animator.SetLayerWeight(1, 1);
        }

        animator.GetComponentInParent<Character>().IsReceivingHit = false;
    }
}

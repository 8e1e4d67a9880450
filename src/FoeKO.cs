/*
 * Gives a knocked-out foe up to ten chances, one second apart, to recover, with the odds falling
 * as its knockout count rises.
 */
using UnityEngine;
using System.Collections;

public class FoeKO : MonoBehaviour
{
    [SerializeField]
    CustomBattleGUI customBattleGUI;

    private void OnEnable()
    { 
        StartCoroutine(StartTryingToWakeUp());
    }

    private bool WakeUp()
    {
        bool willWakeUp = false;

        // Range gives an int from 0 to 99, so the checks below mean chances of 17%, 7% and 3% for
        // the first, second and third knockout. Any other count never wakes.
        int chance = Random.Range(0, 100);

        if(customBattleGUI.Enemy.NumberOfKO == 1)
        {
            willWakeUp |= chance <= 16;
        }
        if(customBattleGUI.Enemy.NumberOfKO == 2)
        {
            willWakeUp |= chance <= 6;
        }
        if(customBattleGUI.Enemy.NumberOfKO == 3)
        {
            willWakeUp |= chance <= 2;
        }

        return willWakeUp;
    }

    private IEnumerator StartTryingToWakeUp()
    {
        int timer = 10;
        while (timer > 0)
        {
            yield return new WaitForSeconds(1);
            timer--;
            if (WakeUp())
            {
                Character.EndKnockout(customBattleGUI.Enemy);
                yield break;
            }
        }
    }
}

/*
 * Counts the player's taps during a knockout, shows the progress every frame, and ends the
 * knockout once enough taps are in. Tutorial fights use TutorialManager's shared counters instead.
 */
using UnityEngine;

public class PlayerKO : MonoBehaviour
{
    [SerializeField]
    CustomBattleGUI customBattleGUI;

    private int totalTaps;

    private void OnEnable()
    {
        totalTaps = 0;
    }
    private void Update()
    {
        if (FightManager.fightType != FightType.Tutorial)
        {
            int required = TapsNeeded(customBattleGUI.knockoutTimer + 1, customBattleGUI.Player.NumberOfKO);

            customBattleGUI.PlaceKOHandler((float)totalTaps / required);

            if(totalTaps >= required)
            {
                Character.EndKnockout(customBattleGUI.Player);
            }
        }
        else
        {
            customBattleGUI.PlaceKOHandler((float)TutorialManager.tapsInKO / TutorialManager.totalTapsForKO);

            if(TutorialManager.tapsInKO >= TutorialManager.totalTapsForKO)
            {
                Character.EndKnockout(customBattleGUI.Player);
            }
        }
    }

    public void AddTap()
    {
        if (FightManager.fightType != FightType.Tutorial)
        {
            totalTaps++;
        }
        else
            TutorialManager.tapsInKO++;
    }

    /// <summary>
    /// The taps needed grow with the remaining seconds and the knockout count, and a fourth
    /// knockout counts as ten. For example, with knockoutTimer 4 on a first knockout the result is
    /// (4 + 2) × 5 = 30, and a fourth knockout needs 24 taps per second.
    /// </summary>
    private int TapsNeeded(int seconds, int koNumber)
    {
        if (koNumber == 4)
            koNumber = 10;

        return (4 + 2 * koNumber) * seconds;
    }
}

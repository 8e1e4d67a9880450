/*
 * Holds the chosen story chapter and a combat index.
 */
using UnityEngine;

public class StoryModeManager :  MonoBehaviour
{
    public StoryChapter selectedChapter;
    public int currentCombatIndex;
}

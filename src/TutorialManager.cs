using UnityEngine;

/// <summary>
/// Guides the tutorial fight. The fight scripts count the player's moves in the static fields.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static int jabs;
    public static int leftCrochettes;
    public static int rightCrochettes;
    public static int uppercuts;
    public static bool blockedHit;
    public static bool dodge;
    /// <summary>
    /// While set, the next hit on the player knocks it down.
    /// </summary>
    public static bool ko;
    public static int tapsInKO;
    public static int totalTapsForKO = 10;

    [SerializeField]
    private GameObject centerPanel;

    public void CloseCenterPanel()
    {
        if (centerPanel != null)
        {
            centerPanel.SetActive(false);
        }
    }
}

using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Guides the tutorial fight from under its CustomBattleGUI. The fight scripts count the player's
/// moves in the static fields; each step shows its instruction and waits for its move. The sparring
/// partner stands still while the player punches, and jabs at the player for the block, dodge and
/// knockdown steps. The end marks the tutorial done and returns to the main menu.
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
    [SerializeField]
    private TextMeshProUGUI instructionText;
    [SerializeField]
    private int jabsToThrow = 3;
    [SerializeField]
    private float sparringPunchInterval = 1.5f;

    private CPUInputs sparringPartner;
    private bool sparring;

    public void CloseCenterPanel()
    {
        centerPanel.SetActive(false);
    }

    private IEnumerator Start()
    {
        jabs = leftCrochettes = rightCrochettes = uppercuts = tapsInKO = 0;
        blockedHit = dodge = ko = false;

        // The CPU starts itself in its own Start; here it only moves as the steps ask.
        yield return null;
        sparringPartner = FindObjectOfType<CPUInputs>();
        sparringPartner.StopCpu();
        StartCoroutine(Spar());

        // Each step counts only the moves made while it shows.
        yield return Step("Tutorial.Jab", () => jabs, jabsToThrow);
        leftCrochettes = rightCrochettes = 0;
        yield return Step("Tutorial.Hooks", () => Math.Sign(leftCrochettes) + Math.Sign(rightCrochettes), 2);
        uppercuts = 0;
        yield return Step("Tutorial.Uppercut", () => uppercuts, 1);

        sparring = true;
        blockedHit = false;
        yield return Step("Tutorial.Block", () => blockedHit ? 1 : 0, 1);
        dodge = false;
        yield return Step("Tutorial.Dodge", () => dodge ? 1 : 0, 1);

        // The knockdown: the next hit floors the player, and CustomBattleGUI waits for the taps,
        // then clears ko.
        Character player = GetComponentInParent<CustomBattleGUI>().Player;
        ko = true;
        yield return Step("Tutorial.KO", () => player.IsKO ? 1 : 0, 1);
        sparring = false;
        yield return new WaitUntil(() => !ko && !player.IsKO);

        // Getting up restarts the CPU.
        sparringPartner.StopCpu();
        centerPanel.SetActive(true);
        instructionText.text = Localization.GetString("Tutorial.Done");
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        data.isTutorialDone = true;
        OWDataStorage.Instance.Save();
        if (string.IsNullOrEmpty(data.playerCharacterName))
        {
            GameManager.Instance.initialPopup = typeof(CharacterNamePopup);
        }
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Shows the instruction with the progress, e.g. "(1/3)", until the progress reaches the target.
    /// </summary>
    private IEnumerator Step(string key, Func<int> progress, int target)
    {
        centerPanel.SetActive(true);
        while (true)
        {
            int done = Mathf.Min(progress(), target);
            instructionText.text = Localization.GetStringFormatted(Localization.CurrentLanguage, key, done, target);
            if (done >= target)
            {
                yield break;
            }
            yield return null;
        }
    }

    private IEnumerator Spar()
    {
        while (true)
        {
            yield return new WaitForSeconds(sparringPunchInterval);
            if (sparring)
            {
                sparringPartner.SendAttackInput(ComboSystem.AttackSide.Left, ComboSystem.AttackType.Jab);
            }
        }
    }
}

/*
 * Shows and hides a KO overlay through an Animator bool, and picks which child elements (vignette,
 * countdown text, KO display) are visible for player, enemy or tutorial use. Each Show method
 * raises Shown and then sets the three children; Hide only clears the bool and leaves the children
 * as they were.
 */
using TMPro;
using UnityEngine;

public class KoGroup: MonoBehaviour
{
    [SerializeField]
    private GameObject vignette;

    [SerializeField]
    private TextMeshProUGUI countDownText;

    [SerializeField]
    private KoDisplay koDisplay;

    /// <summary>
    /// Assigned in Awake; the Shown setter uses it, so Hide and the Show methods must run after
    /// Awake.
    /// </summary>
    Animator animator;

    private bool shown;

    public string CountDownText { set => countDownText.text = value; }

    public KoDisplay KoDisplay => koDisplay;

    public bool Shown
    {
        get => shown;
        private set
        {
            shown = value;
            // The string must match a bool parameter name in the attached Animator controller.
            animator.SetBool("Shown", shown);
        }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Hide()
    {
        Shown = false;
    }

    public void ShowAsPlayerMode()
    {
        Shown = true;
        vignette.SetActive(true);
        countDownText.gameObject.SetActive(true);
        koDisplay.gameObject.SetActive(true);
    }

    public void ShowAsEnemyMode()
    {
        Shown = true;
        vignette.SetActive(false);
        countDownText.gameObject.SetActive(true);
        koDisplay.gameObject.SetActive(false);
    }

    public void ShowAsTutorialMode()
    {
        Shown = true;
        vignette.SetActive(true);
        countDownText.gameObject.SetActive(false);
        koDisplay.gameObject.SetActive(true);
    }
}

/*
 * Runs a three-round tap-speed drill. A 3-2-1 countdown starts CatchTaps, which runs three
 * 10-second rounds in fixed-update steps while a second coroutine samples taps once per second.
 * AddTap feeds both the running total and the per-second counter. Each step recomputes the overall
 * average, maps it to a level and an animation speed, and moves the player icon along a 0–15 tps
 * track beside two fixed CPU marks. After the third round, the final level picks the win or lose
 * animation, the points and the summary panel.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RunningSceneManager : MonoBehaviour
{
    /// <summary>
    /// Set true only after the third round has been scored and the summary shown.
    /// </summary>
    public bool finishTraining;
    public float timerDown;
    public float elapsedTime;
    /// <summary>
    /// True only while a round's timing loop is running.
    /// </summary>
    public bool isCatching;
    /// <summary>
    /// Round counter, incremented when each round starts, so it is 1 during the first round;
    /// reaching 3 ends the drill.
    /// </summary>
    public int trainStep;
    public int totaltaps;
    /// <summary>
    /// Taps since the last one-second sample; StoreTapAverage reads it and clears it.
    /// </summary>
    public int currentSecondTaps;
    public float totalAverageTaps;
    /// <summary>
    /// Highest tap count seen in any single one-second sample, not an average over time.
    /// </summary>
    public float bestAverageTaps;

    public GameObject trainingSummary;
    /// <summary>
    /// Static handle to the most recently awakened instance.
    /// </summary>
    public static RunningSceneManager me;

    [SerializeField]
    private GameObject sound3;

    [SerializeField]
    private GameObject sound2;

    [SerializeField]
    private GameObject sound1;

    [SerializeField]
    private GameObject winSound;

    [SerializeField]
    private GameObject loseSound;

    [SerializeField]
    private Animator characterAnimator;

    [SerializeField]
    private TextMeshProUGUI totalTapsValue;

    [SerializeField]
    private TextMeshProUGUI totalAverageTapsValue;

    [SerializeField]
    private TextMeshProUGUI bestAverageTapsValue;

    [SerializeField]
    private TextMeshProUGUI trainLevelValue;

    [SerializeField]
    private TextMeshProUGUI startCountDown;

    [SerializeField]
    private TextMeshProUGUI nextTrainLevel;

    [SerializeField]
    private TextMeshProUGUI timerValue;

    [SerializeField]
    private RectTransform cpuIcon1;

    [SerializeField]
    private RectTransform cpuIcon2;

    [SerializeField]
    private RectTransform playerIcon;

    [SerializeField]
    private RectTransform rightMargin;

    [SerializeField]
    private RectTransform leftMargin;

    [SerializeField]
    private TrainLevel trainlevel;

    [SerializeField]
    private GameObject tapScreenAnimation;

    private int points;
    /// <summary>
    /// Animation speed pushed to the boxer; CheckAverageTaps overwrites it with 0.7, 1.1 or 1.5.
    /// </summary>
    private float speedIndex;

    private void Awake()
    {
        OWDataStorage.Instance.Save();
        me = this;
        // Finds the boxer by the name "Boxer2", the name TrainingModeSelector gives the boxer it
        // spawns; with no such object, GetComponent is called on null and throws.
        characterAnimator = GameObject.Find("Boxer2").GetComponent<Animator>();
        speedIndex = characterAnimator.GetFloat("speedMultiplier");
        // CPU icons are placed once here and never move afterwards.
        SetIconsPosition();
        StartCoroutine(nameof(StartCountDown));
    }

    private void SetIconsPosition()
    {
        float trackPosition;
        // CPU marks sit at fixed rates on a 0–15 tps track: 10 tps gives InverseLerp 0.667, two
        // thirds of the way from the left margin, and 12 tps gives 0.8.
        trackPosition = Mathf.InverseLerp(0, 15, 10);
        cpuIcon1.anchoredPosition = new Vector2(Mathf.Lerp(leftMargin.anchoredPosition.x, rightMargin.anchoredPosition.x, trackPosition)
            , cpuIcon1.anchoredPosition.y);
        trackPosition = Mathf.InverseLerp(0, 15, 12);
        cpuIcon2.anchoredPosition = new Vector2(Mathf.Lerp(leftMargin.anchoredPosition.x, rightMargin.anchoredPosition.x, trackPosition)
            , cpuIcon2.anchoredPosition.y);
    }

    private void SetPlayerIconPosition()
    {
        float trackPosition;
        // InverseLerp clamps, so any average above 15 tps pins the icon at the right margin and 0
        // tps pins it at the left.
        trackPosition = Mathf.InverseLerp(0, 15, totalAverageTaps);
        playerIcon.anchoredPosition = new Vector2(Mathf.Lerp(leftMargin.anchoredPosition.x, rightMargin.anchoredPosition.x, trackPosition)
            , playerIcon.anchoredPosition.y);
    }

    private void Timer()
    {
        // Each call follows one WaitForFixedUpdate in CatchTaps, so adding fixedDeltaTime keeps
        // the round clock on physics time.
        elapsedTime += Time.fixedDeltaTime;
        timerDown = 10 - elapsedTime;
        timerValue.text = timerDown.ToString("00.0") + " ''";
        if (timerDown <= 0)
        {
            // The clamp comes after the text update, so it only keeps timerDown from staying
            // negative for the loop checks.
            timerDown = 0;
        }
    }

    private IEnumerator StartCountDown()
    {
        startCountDown.SetText("3");
        if (OWDataStorage.Instance.SavedData.isSoundOn)
        {
            GameObject soundTap = Instantiate(sound3);
            Destroy(soundTap, 1f);
        }
        yield return new WaitForSeconds(1);
        startCountDown.SetText("2");
        if (OWDataStorage.Instance.SavedData.isSoundOn)
        {
            GameObject soundTap = Instantiate(sound2);
            Destroy(soundTap, 1f);
        }
        yield return new WaitForSeconds(1);
        startCountDown.SetText("1");
        if (OWDataStorage.Instance.SavedData.isSoundOn)
        {
            GameObject soundTap = Instantiate(sound1);
            Destroy(soundTap, 1f);
        }
        yield return new WaitForSeconds(1);
        startCountDown.SetText("GO!");
        // Tapping opens at "GO!", while the label is still fading out.
        StartCoroutine(nameof(CatchTaps));
        yield return new WaitForSeconds(0.25f);
        // Each step drops alpha by 0.05, so a fully opaque label takes 20 steps, about 0.5 s, to
        // disappear.
        while (startCountDown.color.a > 0)
        {
            startCountDown.color = new Color(startCountDown.color.r, startCountDown.color.g, startCountDown.color.b, startCountDown.color.a - 0.05f);
            yield return new WaitForSeconds(0.025f);
        }
    }

    public IEnumerator BestAverageCheck()
    {
        // Sampling ends once the round timer reaches zero; the per-second count is checked after
        // each one-second wait.
        while (timerDown > 0)
        {
            yield return new WaitForSeconds(1f);
            StoreTapAverage();
        }
    }

    public IEnumerator CatchTaps()
    {
        // Incremented before the averaging runs, so CheckAverageTaps counts the earlier full
        // rounds as 10 s each.
        trainStep++;
        tapScreenAnimation.SetActive(true);
        isCatching = true;
        // Set before BestAverageCheck starts so that coroutine's loop condition holds on entry.
        timerDown = 10;
        StartCoroutine(nameof(BestAverageCheck));
        // Reset per round; the time from earlier rounds is added back through trainStep in
        // CheckAverageTaps.
        elapsedTime = 0f;
        while (timerDown > 0)
        {
            CheckAverageTaps();
            SetPlayerIconPosition();
            Timer();
            yield return new WaitForFixedUpdate();
        }
        isCatching = false;
        tapScreenAnimation.SetActive(false);
        // After rounds 1 and 2, a banner is shown and faded out before the next round starts
        // itself.
        if (trainStep != 3)
        {
            nextTrainLevel.color = new Color(nextTrainLevel.color.r, nextTrainLevel.color.g, nextTrainLevel.color.b, 1f);
            nextTrainLevel.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            while (nextTrainLevel.color.a > 0)
            {
                nextTrainLevel.color = new Color(nextTrainLevel.color.r, nextTrainLevel.color.g, nextTrainLevel.color.b, nextTrainLevel.color.a - 0.05f);
                yield return new WaitForSeconds(0.025f);
            }
            StartCoroutine(nameof(CatchTaps));
        }
        else
        {
            // Uses the level from the last CheckAverageTaps call, which reflects the average over
            // all 30 s.
            switch (trainlevel)
            {
                case TrainLevel.Low:
                    characterAnimator.SetTrigger("Lose");
                    if (OWDataStorage.Instance.SavedData.isSoundOn)
                    {
                        GameObject sound = Instantiate(loseSound);
                        Destroy(sound, 3f);
                    }
                    points = 0;
                    break;

                case TrainLevel.Medium:
                    characterAnimator.SetTrigger("Win");
                    if (OWDataStorage.Instance.SavedData.isSoundOn)
                    {
                        GameObject sound = Instantiate(winSound);
                        Destroy(sound, 3f);
                    }
                    points = 50;
                    break;

                case TrainLevel.High:
                    characterAnimator.SetTrigger("Win");
                    if (OWDataStorage.Instance.SavedData.isSoundOn)
                    {
                        GameObject sound = Instantiate(winSound);
                        Destroy(sound, 3f);
                    }
                    points = 100;
                    break;
            }
            finishTraining = true;
            trainingSummary.SetActive(true);
            // Passes the total taps, the overall average and the points chosen above.
            trainingSummary.GetComponent<EndTrainPanelBehaviour>().SetPanel(totaltaps, totalAverageTaps, points);
        }
    }

    public void AddTap()
    {
        totaltaps++;
        currentSecondTaps++;
        totalTapsValue.text = totaltaps.ToString();
    }

    private void CheckAverageTaps()
    {
        // Average over all rounds so far. For example, in round 2 at 4 s with 140 taps: 140 / (4 +
        // 10) = 10 tps, which rates Medium. Before any time has run it is 0.
        float seconds = elapsedTime + (10 * (trainStep - 1));
        totalAverageTaps = seconds > 0f ? totaltaps / seconds : 0f;
        totalAverageTapsValue.text = totalAverageTaps.ToString("0.0") + " tps";

        // Example: 12.5 tps rates High with speed 1.5, and 9.9 tps rates Low with speed 0.7. The
        // three ranges cover every value, so exactly one branch applies.
        if (totalAverageTaps >= 12)
        {
            trainlevel = TrainLevel.High;
            speedIndex = 1.5f;
        }
        if (totalAverageTaps < 12 && totalAverageTaps >= 10)
        {
            trainlevel = TrainLevel.Medium;
            speedIndex = 1.1f;
        }
        if (totalAverageTaps < 10)
        {
            trainlevel = TrainLevel.Low;
            speedIndex = 0.7f;
        }
        trainLevelValue.text = trainlevel.ToString();
        // Drives the boxer's animation speed from the current rating.
        characterAnimator.SetFloat("speedMultiplier", speedIndex);
    }

    private void StoreTapAverage()
    {
        // Compares the raw count for the last second against the best so far, then clears it to
        // start the next second.
        float tapsThisSecond = currentSecondTaps;
        if (tapsThisSecond > bestAverageTaps)
        {
            bestAverageTaps = tapsThisSecond;
        }
        bestAverageTapsValue.text = bestAverageTaps.ToString() + " tps";
        currentSecondTaps = 0;
    }
}

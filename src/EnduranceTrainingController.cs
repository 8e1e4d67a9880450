/*
 * Runs a 20-second tapping exercise. StartTraining starts a coroutine that advances elapsed time
 * each frame. While it runs, Update counts finished touches and refreshes the timer, tap count,
 * average rate, best rate and performance texts. When 20 seconds pass, counting stops, the time is
 * pinned at 20 and EndTraining is called.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class EnduranceTrainingController : TrainingController
{
    [SerializeField] Animator characterAnimator;

    [SerializeField] TextMeshProUGUI timerText;
    [SerializeField] TextMeshProUGUI totalTapsText;
    [SerializeField] TextMeshProUGUI averageTapSpeedText;
    [SerializeField] TextMeshProUGUI bestTapSpeedText;
    [SerializeField] TextMeshProUGUI performanceText;

    private int totalTaps;

    private float bestTapSpeed;
    private float elapsedSeconds;

    private bool trainingInProgress;

    public override float TrainingPerformance
    {
        get
        {
            // Taps are divided by the elapsed time plus 10, then scaled and clamped. Example: 60
            // taps in 20 s gives 0.2 × 60 / 30 = 0.4; 150 taps or more reaches 1.
            return Mathf.Clamp01(0.2f * (totalTaps / (elapsedSeconds + 10)));
        }
    }

    public override string TrainingSummary {
        get {
            switch (Localization.CurrentLanguage) {
                case "es":
                    // The average divides by the full 20 seconds, not by the time actually
                    // elapsed.
                    return string.Format("{0}: {1}\n{2}: {3:0.0}\n{4}: {5:0.0}", "Toques totales", totalTaps, "Núm. medio de toques", totalTaps/20f, "Mejor velocidad de toques", bestTapSpeed);
                default:
                    return string.Format("{0}: {1}\n{2}: {3:0.0}\n{4}: {5:0.0}", "Total taps", totalTaps, "Average tap speed", totalTaps/20f, "Best tap speed", bestTapSpeed);
            }
        }
    }

    private void Awake()
    {
        characterAnimator.SetTrigger("EnduranceTraining");
    }

    void Update()
    {
        if (trainingInProgress)
        {
            ProcessInput();
        }

        timerText.text = TimeToFormattedString(1.6666f, 20f - elapsedSeconds);
        totalTapsText.text = totalTaps.ToString();

        // Before any time has passed the rate is 0, which avoids dividing by zero.
        float tapSpeed = elapsedSeconds > 0f ? totalTaps / elapsedSeconds : 0f;
        averageTapSpeedText.text = tapSpeed.ToString("0.0");
        // The best rate counts only from the first second on, so an early tap over a tiny elapsed
        // time does not record a rate never kept up.
        if (elapsedSeconds >= 1f && tapSpeed > bestTapSpeed)
        {
            bestTapSpeed = tapSpeed;
        }
        bestTapSpeedText.text = bestTapSpeed.ToString("0.0");

        performanceText.text = string.Format("{0:0}%", TrainingPerformance * 100f);
    }

    public override void StartTraining()
    {
        StartCoroutine(StartEnduranceTraining());
    }

    private void ProcessInput()
    {
        if (Input.touchCount > 0)
        {
            // Only the first touch is counted, once per lift of the finger.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                totalTaps++;
            }
        }
    }

    IEnumerator StartEnduranceTraining()
    {
        trainingInProgress = true;
        while (elapsedSeconds < 20f)
        {
            elapsedSeconds += Time.deltaTime;
            yield return null;
        }
        trainingInProgress = false;
        // The last frame can push past 20, so the time is pinned to exactly 20 for the timer and
        // rates.
        elapsedSeconds = 20f;
        EndTraining();
    }
}

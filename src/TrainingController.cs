using Extensions.System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of a training drill: the drill rates itself and, when it ends, the result popup shows the
/// rating and summary for the selected training type, and closing it returns to the main menu.
/// </summary>
public abstract class TrainingController : MonoBehaviour
{
    /// <summary>
    /// From 0 to 1.
    /// </summary>
    public abstract float TrainingPerformance { get; }

    public abstract string TrainingSummary { get; }

    public abstract void StartTraining();

    protected void EndTraining()
    {
        var popup = PopupManager.Instance.ShowPopup<TrainingResultPopup>();
        popup.SetContent(TrainingModeSelector.trainingType, TrainingPerformance, TrainingSummary);
        // Accepting adds the points first; closing either way leaves the drill.
        popup.OnPopupClose += () => SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Whole seconds and hundredths in monospaced digits; 12.345 gives "12.34", negative time 0.
    /// </summary>
    protected string TimeToFormattedString(float spacing, float time)
    {
        time = time.ClampToPositive();
        return string.Format("<mspace={0:0.0000}em>{1:0}</mspace>.<mspace={0:0.0000}em>{2:00}</mspace>", spacing, Mathf.Floor(time), Mathf.Floor((time % 1) * 100));
    }
}

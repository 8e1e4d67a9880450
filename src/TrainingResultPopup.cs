/*
 * Shows training performance and the experience it earns, and grants that experience when
 * accepted. SetContent must run first, because AcceptingAction uses the type and points it stores.
 */
using Extensions.System;
using TMPro;
using UnityEngine;

public class TrainingResultPopup : Popup
{
    [SerializeField]
    private TextMeshProUGUI captionText;
    [SerializeField]
    private TextMeshProUGUI performanceText;
    [SerializeField]
    private TextMeshProUGUI pointsText;

    private TrainingType trainingType;
    private float trainingPerformance;
    private int obtainedPoints;

    public void SetContent(TrainingType trainingType, float trainingPerformance, string caption)
    {
        this.trainingType = trainingType;
        captionText.text = caption;

        performanceText.text = string.Format("{0}{1:0}%",
            Localization.GetString("PostTraining.Performance"), trainingPerformance * 100f);

        string pointsKey = string.Format("PostTraining.ObtainedPoints.{0}", trainingType.ToString());
        // The points are always even. A performance of 0.83 gives 0.83 × 25 = 20.75, which rounds
        // to 21 and doubles to 42. The percentage line uses the unclamped value, so 0.83 shows as
        // 83%.
        obtainedPoints = Mathf.RoundToInt(trainingPerformance.ClampToUnit() * 25f) * 2;
        pointsText.text = Localization.GetStringFormatted(Localization.CurrentLanguage, pointsKey, obtainedPoints);
    }

    protected override void AcceptingAction()
    {
        OWDataStorage.Instance.SavedData.AddTrainingExperience(trainingType, obtainedPoints);
        OWDataStorage.Instance.Save();
    }
}

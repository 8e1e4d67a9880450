using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Summary panel of the sit-ups and running drills: shows the figures and adds the points to the
/// experience of the selected training type.
/// </summary>
public class EndTrainPanelBehaviour : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI totalText;
    [SerializeField]
    private TextMeshProUGUI averageText;
    [SerializeField]
    private TextMeshProUGUI pointsText;

    public void SetPanel(int total, float average, int points)
    {
        totalText.text = total.ToString();
        averageText.text = average.ToString("0.0");
        pointsText.text = "+" + points;

        OWDataStorage.Instance.SavedData.AddTrainingExperience(TrainingModeSelector.trainingType, points);
        OWDataStorage.Instance.Save();
    }

    public void OnContinueButtonClicked()
    {
        SceneManager.LoadScene("MainMenu");
    }
}

/*
 * Drives the gym menu. Each stat button checks the saved count of trainings left for that type and
 * opens a description popup. On accept it spends one training, saves, stores the type in a static
 * field and loads the training scene. The back button returns to the story progress screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Gym: one button per training type. A training needs one of its available trainings, which it
/// uses up; its description popup starts it on accept.
/// </summary>
public class GymScreen : BaseScreen
{
    /// <summary>
    /// The scene holding the three drills; TrainingModeSelector picks the one to show.
    /// </summary>
    private const string TrainingSceneName = "Training";

    // Back button
    public void OnBackButtonClicked()
    {
        Singleton<ScreenManager>.Instance.ShowScreen<StoryProgressScreen>();
    }

    public void OnStrengthButtonClicked()
    {
        StartTraining(TrainingType.Strength);
    }

    public void OnEnduranceButtonClicked()
    {
        StartTraining(TrainingType.Endurance);
    }

    public void OnAgilityButtonClicked()
    {
        StartTraining(TrainingType.Agility);
    }

    private void StartTraining(TrainingType trainingType)
    {
        // With no trainings left, the click does nothing and no popup opens.
        if (AvailableTrainings(trainingType) <= 0)
        {
            return;
        }

        var popup = Singleton<PopupManager>.Instance.ShowPopup<TrainingDescriptionPopup>();
        popup.TrainingType = trainingType;
        // Runs only on accept, so dismissing the popup costs no training.
        popup.OnPopupAccept += () =>
        {
            OWPersistentData data = OWDataStorage.Instance.SavedData;
            switch (trainingType)
            {
                case TrainingType.Strength:
                    data.availableStrengthTrainings--;
                    break;
                case TrainingType.Endurance:
                    data.availableEnduranceTrainings--;
                    break;
                case TrainingType.Agility:
                    data.availableAgilityTrainings--;
                    break;
            }
            // Saved before the scene load so the spent training stays spent after a restart.
            OWDataStorage.Instance.Save();

            // A static field outlives the scene change, so the training scene can read it.
            TrainingModeSelector.trainingType = trainingType;
            SceneManager.LoadScene(TrainingSceneName);
        };
    }

    private static int AvailableTrainings(TrainingType trainingType)
    {
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        switch (trainingType)
        {
            case TrainingType.Strength:
                return data.availableStrengthTrainings;
            case TrainingType.Endurance:
                return data.availableEnduranceTrainings;
            // Agility and any other value land here.
            default:
                return data.availableAgilityTrainings;
        }
    }
}

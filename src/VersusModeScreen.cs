using UnityEngine;

/// <summary>
/// Hub for the versus modes; back always goes to the main screen.
/// </summary>
public class VersusModeScreen : BaseScreen
{
    // Back button
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowScreen<MainScreen>();
    }

    public void OnSurvivalModeButtonClicked()
    {
        // Show survival screen
        Singleton<ScreenManager>.Instance.ShowScreen<SurvivalProgressScreen>();
    }

    public void OnArcadeModeButtonClicked()
    {
        // Show arcade character pick screen
        Singleton<ScreenManager>.Instance.ShowScreen<ArcadeModeCharacterPickScreen>();
    }
}

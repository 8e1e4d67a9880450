/// <summary>
/// Continuing after a defeat empties the story fights, resets the combat index, and restores story
/// health to 100 plus 25 per endurance stat point, then shows story progress.
/// </summary>
public class YouDefeatedPopUp : Popup {

    public void OnClickContinue() {

        OWPersistentData pd = OWDataStorage.Instance.SavedData;

        pd.storyFights = new ScriptedFight[0];
        pd.storyCombatIndex = 0;
        pd.storyHealth = MaximumHealth();

        Singleton<ScreenManager>.Instance.ShowScreen<StoryProgressScreen>();
        Close();
    }

    #region Utility functions

    public int MaximumHealth() {
        return 100 + Singleton<GameManager>.Instance.ExperienceToStats(OWDataStorage.Instance.SavedData.enduranceExperience) * 25;
    }
    #endregion

}

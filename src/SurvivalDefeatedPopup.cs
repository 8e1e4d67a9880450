/// <summary>
/// On close, resets the survival run: health refills to 100 plus 25 per endurance stat point, the
/// fight list empties, the index returns to 0, the data is saved and SurvivalProgressScreen opens.
/// </summary>
public class SurvivalDefeatedPopup : Popup
{
    protected override void ClosingAction()
    {
        base.ClosingAction();

        OWPersistentData savedData = OWDataStorage.Instance.SavedData;
        savedData.survivalHealth = MaximumHealthPoints();
        savedData.survivalFights = new ScriptedFight[0];
        savedData.survivalCombatIndex = 0;

        OWDataStorage.Instance.Save();

        ScreenManager.Instance.ShowScreen<SurvivalProgressScreen>();
    }

    public int MaximumHealthPoints()
    {
        return 100 + GameManager.Instance.ExperienceToStats(OWDataStorage.Instance.SavedData.enduranceExperience) * 25;
    }
}

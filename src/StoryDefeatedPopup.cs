/// <summary>
/// Popup shown when the player is defeated in story mode.
/// </summary>
public class StoryDefeatedPopup : Popup
{
}

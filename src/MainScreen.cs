/// <summary>
/// The main menu; its buttons call ScreenManager.ShowScreen directly.
/// </summary>
public class MainScreen : BaseScreen {
}

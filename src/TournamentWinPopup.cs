/// <summary>
/// An empty Popup subclass that adds no members of its own.
/// </summary>
public class TournamentWinPopup : Popup { }

/// <summary>
/// Main menu states; Base is zero and the default, Controls is three.
/// </summary>
public enum MainMenuState
{
    Base, NewGame, Options, Controls
}

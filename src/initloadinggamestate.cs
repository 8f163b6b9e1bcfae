/// <summary>
/// Adds nothing to GameState; entered on a lobby reload and when going to the lobby.
/// </summary>
public class InitLoadingGameState : GameState
{
    public InitLoadingGameState() : base()
    {
    }
}

/// <summary>
/// While active, listens for a lobby reload and falls back to InitLoadingGameState; a completed
/// screen transition moves on to PlayingGameState. Exit drops the reload handler.
/// </summary>
public class LobbyGameState : GameState
{
    public LobbyGameState() : base() { }

    public override void EnterState()
    {
        base.EnterState();

        Lobby.ReloadLobby += Lobby_ReloadLobby;
    }
    
    void Lobby_ReloadLobby()
    {
        StateMachine.TransitionTo(new InitLoadingGameState());
    }

    public override void TransitionComplete()
    {
        StateMachine.TransitionTo(new PlayingGameState());
    }

    public override void ExitState()
    {
        Lobby.ReloadLobby -= Lobby_ReloadLobby;
        base.ExitState();
    }
}

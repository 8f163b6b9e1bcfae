/// <summary>
/// Top-level state machine holding the game and lobby. The lazily created Instance comes from the
/// private constructor with no game, so Game must be set on it before CurrentStateMachine is read.
/// </summary>
public class GameStateMachine : BaseStateMachine
{
    private static GameStateMachine instance;

    GameStateMachine() { }

    public GameStateMachine(GameLogic game)
    {
        Game = game;
    }

    public static GameStateMachine Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameStateMachine();
            }
            return instance;
        }
    }

    public GameLogic Game { get; set; }

    public ScreenStateMachine CurrentStateMachine {
        get {
            return Game.CurrentScreenStateMachine;
        }
    }

    public LobbyLogic Lobby { get; set; }
}

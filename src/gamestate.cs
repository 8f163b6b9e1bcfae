/// <summary>
/// Base of the top-level game states. It gives each state the owning GameStateMachine, its game and
/// lobby, and the current screen cast to a slot or bonus machine; whichever cast does not match the
/// active screen yields null. TransitionComplete does nothing until overridden.
/// </summary>
public class GameState : BaseState
{
    public GameState() : base() { }

    public GameStateMachine GameStateMachine
    {
        get
        {
            return StateMachine as GameStateMachine;
        }
    }

    public GameLogic Game
    {
        get
        {
            return (StateMachine as GameStateMachine).Game;
        }
    }

    public SlotsStateMachine CurrentSlot {
        get {
            return Game.CurrentScreenStateMachine as SlotsStateMachine;
        }
    }

    public BonusStateMachine CurrentBonus {
        get {
            return Game.CurrentScreenStateMachine as BonusStateMachine;
        }
    }

    public LobbyLogic Lobby
    {
        get
        {
            return (StateMachine as GameStateMachine).Lobby;
        }
    }

    public virtual void TransitionComplete()
    {
    }
}

/*
 * Adds the user and game logic shared by the slot and bonus state machines.
 */
using Engine;

public class ScreenStateMachine : BaseStateMachine
{
    public ScreenStateMachine(User user, GameLogic gameLogic)
    {
        this.User = user;
        this.GameLogic = gameLogic;
    }

    public User User { get; set; }
    public GameLogic GameLogic { get; set; }
}

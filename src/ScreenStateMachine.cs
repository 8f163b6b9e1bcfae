using Engine;

/// <summary>
/// Adds the user and game logic that every screen's states read.
/// </summary>
public class ScreenStateMachine : BaseStateMachine
{
    public ScreenStateMachine(User user, GameLogic ui)
    {
        this.User = user;
        this.UI = ui;
    }

    public User User { get; set; }
    public GameLogic UI { get; set; }
}

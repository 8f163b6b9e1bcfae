/*
 * State machine for a bonus screen, holding its machine, view and accumulated winnings alongside
 * the inherited user and game logic.
 */
using Engine;

public class BonusStateMachine : ScreenStateMachine
{
    public BonusStateMachine(BonusMachine machine, User user, IBonusView view, GameLogic gameLogic) : base(user, gameLogic)
    {
        this.View = view;
        this.TotalWinnings = 0;
        this.Machine = machine;
    }

    public BonusMachine Machine { get; set; }
    public IBonusView View { get; set; }
    /// <summary>
    /// Read by DoubleGameState when the bonus view completes, as the amount to add to the last
    /// spin.
    /// </summary>
    public double TotalWinnings { get; set; }
}

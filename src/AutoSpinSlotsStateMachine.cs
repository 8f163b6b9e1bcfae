/*
 * Slot state machine for auto-spins: states test for this type to change their behaviour, and
 * SpinningGameState reads TotalWinnings.
 */
using Engine;

public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
    public AutoSpinSlotsStateMachine(SlotMachine machine, User user, SlotMachineView view, GameLogic gameLogic) : base(machine, user, view, gameLogic)
    {
        this.TotalWinnings = 0;
    }

    public double TotalWinnings { get; set; }
}

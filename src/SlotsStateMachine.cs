/*
 * Slot state machine holding the machine, view, last spin and auto-spin flag that every
 * SlotsGameState reads through its properties.
 */
using System;
using Engine;

public class SlotsStateMachine : ScreenStateMachine
{
    public SlotsStateMachine(SlotMachine machine, User user, SlotMachineView view, GameLogic gameLogic)
        : base(user, gameLogic)
    {
        this.SlotMachine = machine;
        this.View = view;
    }

    public SlotMachine SlotMachine { get; set; }
    /// <summary>
    /// Written by SpinningGameState when it performs the spin and read by the states that follow
    /// it.
    /// </summary>
    public Spin LastSpin { get; set; }
    public SlotMachineView View { get; set; }
    public Boolean Autospinning { get; set; }
}

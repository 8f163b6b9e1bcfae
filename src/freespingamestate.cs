/*
 * Runs free spins on the current auto-spin slot machine. Entry zeroes the win display and the
 * running total, hooks the view's cannot-afford event and starts spinning. That event ends the
 * round: it captures the total, wipes sticky symbols, clears this slot's buffs and flashes back to
 * the main slot. On completion the total is added to the last spin's winnings and PlayingGameState
 * resumes.
 */
using System;
using Engine;

public class FreeSpinGameState : GameState
{
    double TotalWinnings = 0;

    public FreeSpinGameState() : base() { }

    public override void EnterState()
    {
        base.EnterState();

        Game.UI.UpdateWin(0, false, false);

        (CurrentSlot as AutoSpinSlotsStateMachine).TotalWinnings = 0;

        (CurrentSlot as AutoSpinSlotsStateMachine).View.OnCannotAffordSpin += FreeSpinGameState_OnCannotAffordSpin;
        (CurrentSlot as AutoSpinSlotsStateMachine).TransitionTo(new SpinningGameState());
    }

    private void FreeSpinGameState_OnCannotAffordSpin(object sender, EventArgs e)
    {
        // Read before the transition, while the current screen is still the auto-spin machine.
        TotalWinnings = (CurrentSlot as AutoSpinSlotsStateMachine).TotalWinnings;
        (CurrentSlot as AutoSpinSlotsStateMachine).View.WipeStickySymbols();
        UserManager.Instance.User.BuffManager.ClearBuffs(CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);
        (CurrentSlot as AutoSpinSlotsStateMachine).View.OnCannotAffordSpin -= FreeSpinGameState_OnCannotAffordSpin;
        Game.TransitionMidway += Game_TransitionMidway;
        // A "Quick" freespin transition uses the fast flash; any other value uses the normal one.
        if (CurrentSlot.SlotMachine.Config.FreespinTransition == "Quick") {
            Game.Transition(TransitionTarget.MainSlot, TransitionType.FlashWhiteFast);
        }
        else {
            Game.Transition(TransitionTarget.MainSlot, TransitionType.FlashWhite);
        }
        Game.TransitionComplete += Game_TransitionComplete;
        AdManager.Instance.TriggerAdHook("during_bonus_end_transition");
        AdManager.Instance.WaitingForPostBonusAd = true;
    }

    void Game_TransitionMidway(object sender, EventArgs e)
    {
        Game.UI.HideFreeSpinCount(false);
        Game.TransitionMidway -= Game_TransitionMidway;
    }

    void Game_TransitionComplete(object sender, EventArgs e)
    {
        Game.TransitionComplete -= Game_TransitionComplete;

        // Same hand-off as after a bonus round, so the last spin reports the free-spin total.
        CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
        StateMachine.TransitionTo(new PlayingGameState());
        CurrentSlot.View.RaiseWaitComplete();
        if (Game.Autospinning)
            Game.UI.HideFreeSpinCount(true);
    }

    public override void ExitState()
    {
        base.ExitState();
    }
}

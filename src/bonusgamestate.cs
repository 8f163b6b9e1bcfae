/*
 * Hosts a bonus round at the top level. Entry hooks the bonus view's completion, starts the bonus
 * machine's first sub-state by machine type and turns the main UI off. Completion fades back to
 * the main slot, adds the bonus total to the last spin's winnings and returns to PlayingGameState.
 */
using System;
using Engine;

public class BonusGameState : GameState
{
    double TotalWinnings = 0;

    public BonusGameState() : base() { }

    public override void EnterState()
    {
        base.EnterState();

        CurrentBonus.View.OnComplete += View_OnComplete;

        // A machine of any other type gets no starting sub-state here.
        if (CurrentBonus.Machine is PickRandomBonusMachine)
        {
            CurrentBonus.TransitionTo(new PickRandomGameState());
        }
        else if (CurrentBonus.Machine is DealNoDealBonusMachine)
        {
            CurrentBonus.TransitionTo(new StartDealNoDealState());
        }
        else if (CurrentBonus.Machine is FindPairBonusMachine)
        {
            CurrentBonus.TransitionTo(new FindPairGameState());
        }
        else if (CurrentBonus.Machine is HiLoBonusMachine)
        {
            CurrentBonus.TransitionTo(new StartHiLoState());
        }
        else if (CurrentBonus.Machine is WheelBonusMachine)
        {
            CurrentBonus.TransitionTo(new WheelGameState());
        }
        else if (CurrentBonus.Machine is PachinkoBonusMachine)
        {
            CurrentBonus.TransitionTo(new PachinkoBonusState());
        }

        Game.UI.DeactivateUI();
    }

    private void View_OnComplete()
    {
        CurrentBonus.View.OnComplete -= View_OnComplete;
        // Copied now because CurrentBonus casts the current screen, which after the transition is
        // the slot and no longer a BonusStateMachine.
        TotalWinnings = CurrentBonus.TotalWinnings;

        Game.TransitionComplete += Game_TransitionComplete;
        Game.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack);
        Game.TransitionMidway += Game_TransitionMidway;
        AdManager.Instance.TriggerAdHook("during_bonus_end_transition");
        AdManager.Instance.WaitingForPostBonusAd = true;
    }

    void Game_TransitionMidway(object sender, EventArgs e)
    {
        Game.TransitionMidway -= Game_TransitionMidway;
        // Undoes the DeactivateUI from entry at the midpoint of the fade.
        Game.UI.ActivateUI();
    }

    void Game_TransitionComplete(object sender, EventArgs e)
    {
        Game.TransitionComplete -= Game_TransitionComplete;
        // Recorded only once the slot is the current screen again, so CurrentSlot resolves.
        CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
        StateMachine.TransitionTo(new PlayingGameState());
        CurrentSlot.View.RaiseWaitComplete();
    }

    public override void ExitState()
    {
        Game.UI.ActivateUI();
        base.ExitState();
    }
}

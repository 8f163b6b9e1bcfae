/*
 * Runs the double-or-nothing round as a detour from the main slot. On entry it starts the bonus
 * machine at its choice state with the current winnings and turns the UI off. When the bonus view
 * completes, it takes the bonus TotalWinnings and fades back to the main slot. The UI comes back
 * midway through the fade, and on completion the result is added to the last spin before returning
 * to PlayingGameState.
 */
using System;
using UnityEngine;
using Engine;

public class DoubleGameState : GameState
{
    private double TotalWinnings;
	private double startingWinnings;

	public DoubleGameState(double winnings)
		: base()
	{
		startingWinnings = winnings;
	}
	
    public override void EnterState()
    {
        base.EnterState();
        CurrentBonus.View.OnComplete += View_OnComplete;
        // The starting winnings are passed twice, with 0 as the last argument.
        CurrentBonus.TransitionTo(new DoubleOrNothingChoiceState(startingWinnings, startingWinnings, 0));
		
        Game.UI.DeactivateUI();
    }
	
    private void View_OnComplete()
    {
        // Each handler unsubscribes itself first, so it fires once per entry into this state.
        CurrentBonus.View.OnComplete -= View_OnComplete;
        TotalWinnings = CurrentBonus.TotalWinnings;
        Game.TransitionComplete += Game_TransitionComplete;
        Game.Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack, null);

		Game.TransitionMidway += Game_TransitionMidway;
    }
	
	private void Game_TransitionMidway(object sender, EventArgs e)
	{
		Game.TransitionMidway -= Game_TransitionMidway;
        Game.UI.ActivateUI();
    }

    private void Game_TransitionComplete(object sender, EventArgs e)
    {
        Game.TransitionComplete -= Game_TransitionComplete;

        //keep the combined credit winnings from going below zero
        double winningsSum = ResourceEx.SumResource(CurrentSlot.LastSpin.AllWinnings(), "Credits");
        // Example: the spin's credit winnings sum to 100 and the bonus result is -150; 100 + -150
        // = -50 is below zero, so the result becomes -100 and the combined total is 0.
        if (winningsSum + TotalWinnings < 0)
            TotalWinnings = -winningsSum;

        // The bonus result becomes one more winning on the last spin, so the win display below
        // sums it together with the spin's own winnings.
        CurrentSlot.LastSpin.Result.Winnings.Add(new BonusWinning(TotalWinnings));
        Game.UI.UpdateWin(ResourceEx.SumResource(CurrentSlot.LastSpin.AllWinnings(), "Credits"), false, false);
        Game.UI.UpdateCredits(UserManager.Instance.User.Credits, false);

        StateMachine.TransitionTo(new PlayingGameState());
        // Tells the slot view its wait is over only after PlayingGameState has been entered.
        CurrentSlot.View.RaiseWaitComplete();
    }
    public override void ExitState()
    {
        // Turns the UI on again even if the midway handler already did.
        Game.UI.ActivateUI();
        base.ExitState();
    }
}

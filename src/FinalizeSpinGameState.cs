using Engine;

/// <summary>
/// Ends a spin: saves the player, then spins again on the free-spin slot while free spins are left
/// (and shows their total and reports OnCannotAffordSpin once they are used up), spins again while auto-spinning, and
/// otherwise returns to idle.
/// </summary>
public class FinalizeSpinGameState : SlotsGameState
{
	public override void EnterState()
	{
		base.EnterState();

		View.SaveUser();

		if (StateMachine is AutoSpinSlotsStateMachine)
		{
			// When the spins are used up the run's total is shown, then the slot reports it and
			// stays here; FreeSpinGameState takes it back to spinning next time.
			if (User.GetResource("FreeSpin").Count > 0)
			{
				AttemptSpin();
			}
			else
			{
				ShowFreeSpinSummaryDialogAnimation summary = new ShowFreeSpinSummaryDialogAnimation { TotalWinnings = (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings };
				View.DisplayAnimation(summary);
				View.AddTimerEntry(summary.Duration, View.RaiseCannotAffordSpin);
			}
		}
		else if (Autospinning)
		{
			AttemptSpin();
		}
		else
		{
			StateMachine.TransitionTo(new IdleGameState());
		}
	}
}

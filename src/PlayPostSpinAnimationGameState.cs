using System;
using System.Collections.Generic;

/// <summary>
/// Plays the post-spin animation queue built by AwardWinningsGameState the way the pre-bonus queue
/// is played, then finishes the spin. The double-or-nothing button AwardWinningsGameState shows
/// works here as in idle, and so does a spin on the main slot: it finishes the spin as
/// FinalizeSpinGameState does and cuts the queue short.
/// </summary>
public class PlayPostSpinAnimationGameState : PlayPreBonusCheckAnimationGameState
{
	public PlayPostSpinAnimationGameState(List<SlotAnimation> anims) : base(anims)
	{
	}

	public override void EnterState()
	{
		GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
		View.OnSpin += View_OnSpin;
		base.EnterState();
	}

	public override void ExitState()
	{
		GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;
		View.OnSpin -= View_OnSpin;
		base.ExitState();
	}

	void View_OnSpin(object sender, EventArgs e)
	{
		// FinalizeSpinGameState drives the free-spin slot's spins.
		if (!(StateMachine is AutoSpinSlotsStateMachine))
		{
			View.SaveUser();
			AttemptSpin();
		}
	}

	protected override SlotsGameState NextAnimationState(List<SlotAnimation> anims)
	{
		return new PlayPostSpinAnimationGameState(anims);
	}

	protected override SlotsGameState QueueDoneState()
	{
		return new FinalizeSpinGameState();
	}
}

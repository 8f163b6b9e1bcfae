using System.Collections.Generic;

/// <summary>
/// Plays the post-spin animation queue built by AwardWinningsGameState the way the pre-bonus queue
/// is played, then finishes the spin. The double-or-nothing button AwardWinningsGameState shows
/// works here as in idle.
/// </summary>
public class PlayPostSpinAnimationGameState : PlayPreBonusCheckAnimationGameState
{
	public PlayPostSpinAnimationGameState(List<SlotAnimation> anims) : base(anims)
	{
	}

	public override void EnterState()
	{
		GameLogic.OnDoubleOrNothing += TriggerDoubleOrNothing;
		base.EnterState();
	}

	public override void ExitState()
	{
		GameLogic.OnDoubleOrNothing -= TriggerDoubleOrNothing;
		base.ExitState();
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

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

/// <summary>
/// Plays the post-spin animation queue built by AwardWinningsGameState the way the pre-bonus queue
/// is played, then finishes the spin.
/// </summary>
public class PlayPostSpinAnimationGameState : PlayPreBonusCheckAnimationGameState
{
	public PlayPostSpinAnimationGameState(List<SlotAnimation> anims) : base(anims)
	{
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

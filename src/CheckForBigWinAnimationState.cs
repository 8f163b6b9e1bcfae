using System.Collections.Generic;
using Engine;

/// <summary>
/// Entered when double-or-nothing hands back to the slot: when the spin's winnings, now with the
/// gamble's result, pass a big-win threshold the banner plays before the spin is finished.
/// </summary>
public class CheckForBigWinAnimationState : SlotsGameState
{
	public override void EnterState()
	{
		base.EnterState();

		double won = LastSpin.AllWinnings().SumResource("Credits");
		SlotConfig config = SlotMachine.Config;
		BigWinType bigWinType = BigWinType.Not;

		// Same thresholds as AwardWinningsGameState: multiples of the bet, 0 turns a tier off.
		if (config.BigWinThreshold > 0 && won > LastSpin.BetAmount * config.BigWinThreshold)
		{
			bigWinType = BigWinType.BigWin;
			if (config.MegaWinThreshold > 0 && won > LastSpin.BetAmount * config.MegaWinThreshold)
				bigWinType = BigWinType.MegaWin;
			if (config.UltraWinThreshold > 0 && won > LastSpin.BetAmount * config.UltraWinThreshold)
				bigWinType = BigWinType.EpicWin;
		}

		if (bigWinType != BigWinType.Not)
		{
			StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(new List<SlotAnimation> {
				new AllWinningLinesAnimations(new List<WinningLine>(), new List<WinningScatter>(), won, false, bigWinType, null) }));
		}
		else
		{
			StateMachine.TransitionTo(new FinalizeSpinGameState());
		}
	}
}

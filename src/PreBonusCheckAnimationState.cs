/*
 * Before the bonus check, queues a grant animation for every visible reel cell that holds a
 * resource grant symbol, followed by a one-second delay. The queue plays through
 * PlayPreBonusCheckAnimationGameState with the spin button locked for its total UILockTime. With
 * no grants, it goes straight to CheckBonusGameState.
 */
using System.Collections.Generic;
using Engine;
public class PreBonusCheckAnimationState : SlotsGameState
{
	public PreBonusCheckAnimationState()
	{
	}

	public override void EnterState()
	{		
		base.EnterState();

		float totalLockTime = 0;

		List<SlotAnimation> preAnimations = BuildAnimations();
		if (preAnimations.Count > 0)
		{
			StateMachine.TransitionTo(new PlayPreBonusCheckAnimationGameState(preAnimations));

			foreach (SlotAnimation anim in preAnimations)
			{
				totalLockTime += anim.UILockTime;
			}

			GameLogic.LockSpinButton(totalLockTime);
		}
		else 
		{
			StateMachine.TransitionTo(new CheckBonusGameState());
		}
	}

	public List<SlotAnimation> BuildAnimations()
	{
		List<SlotAnimation> grantAnimations = new List<SlotAnimation>();

		for (int i=0;i<View.Reels.Count;i++)
		{
			List<Resource> grantSymbols = View.Reels[i].ResourceGrantSymbols;
			// Reels without a grant symbol list are skipped.
			if (grantSymbols != null)
			{
				for (int j=0;j<SlotMachine.Config.VisibleSymbolsPerReel;j++)
				{
					// Visible rows wrap around the reel strip, e.g. final position 18, strip
					// length 20 and row 3 give index 1.
					int index = (LastSpin.Result.FinalPositions[i] + j) % SlotMachine.Config.Layout[i].Count;

					Resource grantSymbol = grantSymbols[index];
					if (grantSymbol != null)
					{
						grantAnimations.Add(new ResouceGrantAnimation(){ Resource = grantSymbol, ReelIndex = i, ReelPos = j });
					}
				}
			}
		}

		if (grantAnimations.Count > 0)
		{
			grantAnimations.Add(new DelayAnimation(1f, true));
		}

		return grantAnimations;
	}
}

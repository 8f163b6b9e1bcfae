/*
 * Decides what follows the reel stop. If the player holds a Bonus resource, or free spins outside
 * autospin, the triggering symbol's animation plays first. After a timer, View_OnAnimationComplete
 * raises the bonus round or free spins on the view and waits in WaitGameState before awarding
 * winnings. If neither is held, it goes straight to AwardWinningsGameState.
 */
using Engine;
using System;
using System.Linq;
using UnityEngine;

public class CheckBonusGameState : SlotsGameState 
{
	public CheckBonusGameState()
	{
	}

	public override void EnterState()
	{
		base.EnterState();

		if(User.GetResource("Bonus").Count > 0)
		{
		    View.DisplayAnimation(new BonusSymbolTriggeredAnimation(SlotMachine.Config.Payouts.Find(p => p.RewardType == "Bonus").Symbol));

			View.AddTimerEntry(3, View_OnAnimationComplete);

			View.PlayBonusSound();
		}
		else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
		{
			// A trade that paid free spins has its own dialog, so the symbol animation is skipped
			// and completion runs at once.
			TradeResult tradeResult = LastSpin.Result.Winnings.Find(w => w is TradeResult) as TradeResult;

			if (tradeResult != null && tradeResult.Payout.RewardType == "FreeSpin")
			{
				View_OnAnimationComplete();
			}
			else
			{
			    View.DisplayAnimation(new BonusSymbolTriggeredAnimation(SlotMachine.Config.Payouts.Find(p => p.RewardType == "FreeSpin").Symbol));
				// A Quick transition waits 1 second instead of 3.
				if (SlotMachine.Config.FreespinTransition == "Quick")
				{
					View.AddTimerEntry(1, View_OnAnimationComplete);
				}
				else
				{
					View.AddTimerEntry(3, View_OnAnimationComplete);
				}

				View.PlayFreespinSound();
			}
		}
		else
		{
			StateMachine.TransitionTo(new AwardWinningsGameState());
		}
	}

	void View_OnAnimationComplete()
	{
		// Timers can fire after this state has been left, and an inactive state ignores them.
		if (Active == false)
		{
			return;
		}

		UnityEngine.Debug.Log("BONUS ANIMATION COMPLETE");

		TradeSource trade = LastSpin.Result.Winnings.Find(w => w is TradeSource) as TradeSource;
		TradeResult tradeResult = LastSpin.Result.Winnings.Find(w => w is TradeResult) as TradeResult;
	
		// A trade that paid free spins starts them with its trade dialog; any other trade result
		// goes on as the bonus or free spins the player holds.
		if (trade != null && tradeResult != null && tradeResult.Payout.RewardType == "FreeSpin")
		{
			(StateMachine as SlotsStateMachine).View.RaiseFreeSpin(trade.Payout.RewardType);
			StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
		}
		else if(User.GetResource("Bonus").Count > 0)
		{
			(StateMachine as SlotsStateMachine).View.RaiseBonusRound();
			StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
		}
		else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
		{
			// The notice shows the free spin count as a whole number.
			GameLogic.UI.UpdateLargeNotif(Convert.ToInt32(User.GetResource("FreeSpin").Count).ToString() + " Free Power Spins!");
			(StateMachine as SlotsStateMachine).View.RaiseFreeSpin(null);

			StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
		}
	}
}

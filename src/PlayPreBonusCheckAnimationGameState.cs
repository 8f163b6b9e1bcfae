/*
 * Plays a queue of animations, one per state instance, all sharing the same list. Each instance
 * displays the head of the list. When its timer or the view's completion event fires,
 * CycleAnimation drops the head, re-appends it if it can loop, and moves to a fresh instance for
 * the rest. Once the list is empty, or every remaining animation has run at least once, it moves
 * to QueueDoneState.
 */
using Engine;
using System;
using System.Collections.Generic;

public class PlayPreBonusCheckAnimationGameState : SlotsGameState
{
	private List<SlotAnimation> Animations;
	/// <summary>
	/// Set just before moving to another queue instance, so that ExitState leaves looping
	/// animations running.
	/// </summary>
	private bool NextStateIsAnimation;

	public PlayPreBonusCheckAnimationGameState(List<SlotAnimation> anims)
	{
		Animations = anims;
	}
	
	public override void EnterState()
	{
		// Secondary UI stays off while a MeltingStickySymbolBuff is active, and ExitState turns it
		// off in every case.
		if (UserManager.Instance.User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource).Find(b=>b is MeltingStickySymbolBuff) == null)
		{
			GameLogic.SecondaryUIEnabled = true;
		}

		base.EnterState();

  		if (Animations.Count > 0)
		{
  		 	SlotAnimation anim = Animations[0];
  			anim.RanOnce = true;

  			// Animations that lock the UI also disable drag mode.
  			if (anim.UILockTime > 0)
  			{
  		 		View.DragModeEnabled = false;
  		 	}
  		 	else
  		 	{
  		 		View.DragModeEnabled = true;
  		 	}

  			// Zero or positive durations end on a timer, while negative ones wait for the view's
  			// OnAnimationComplete.
  			if (anim.Duration >= 0)
  			{
  			   View.AddTimerEntry(anim.Duration, CycleAnimation);
  			}
  			else
  			{
  				// duration will end on a cue

  				View.OnAnimationComplete += new EventHandler(OnAnimationCompleteCycle);
  			}
  
  		 	View.DisplayAnimation(anim);
  
  		 	if (anim.Duration != 0)
  		 	{
  		 	   // dont use a notif for clearing animations
  		 	   if (!string.IsNullOrEmpty(anim.Notif))
  		 	   {
  		 			GameLogic.UI.UpdateNotif(anim.Notif);
  		 	   }
  		 	}
		}
		else
		{
			View.DragModeEnabled = true;

  			CycleAnimation();
		}
	}

	// For one-off animations, cycle to the next state
	void OnAnimationCompleteCycle(object sender, EventArgs e)
	{
		CycleAnimation();
	}

	public override void ExitState()
	{
		GameLogic.SecondaryUIEnabled = false;

  		View.OnAnimationComplete -= new EventHandler(OnAnimationCompleteCycle);
  		if (!NextStateIsAnimation)
  		{
  			View.StopAnimations(false);
  		}

  		base.ExitState();
	}

	void View_OnClearAnimations(object sender, EventArgs e)
	{
		// Drops the current head, displays only the mandatory animations left, and goes to
		// CheckBonusGameState.
		Animations.RemoveAt(0);

		// Only mandatory pre-animations are allowed to play after bonus is applied
		foreach (SlotAnimation anim in Animations)
		{
			if (anim.Mandatory)
			{
  		 		View.DisplayAnimation(anim);
			}
		}

  		StateMachine.TransitionTo(new CheckBonusGameState());
	}

	public void CycleAnimation()
	{
		if (Active == false)
		{
			return;
		}

  		// Example: [A looping, B, C] becomes [B, C, A] after A plays. After C, only A remains and
  		// it has already run, so the queue finishes and its animations are stopped on exit.
  		if (Animations.Count > 0)
  		{
  			 // move to last
  			 SlotAnimation anim = Animations[0];
  			 Animations.Remove(anim);
  			 if (anim.CanLoop)
  			 {
  			 	Animations.Add(anim);
  			 }
  		}
  
  		if (Animations.Count == 0)
  		{
  			StateMachine.TransitionTo(QueueDoneState());
  		}
  		else
  		{
  			if (HasUnplayedAnimations())
  			{
  				NextStateIsAnimation = true;
  				StateMachine.TransitionTo(NextAnimationState(Animations));
  			}
  			else
  			{
  				StateMachine.TransitionTo(QueueDoneState());
  			}
  		}
	}

	// The post-spin queue (PlayPostSpinAnimationGameState) plays the same way and only moves on to
	// other states.
	protected virtual SlotsGameState NextAnimationState(List<SlotAnimation> anims)
	{
		return new PlayPreBonusCheckAnimationGameState(anims);
	}

	protected virtual SlotsGameState QueueDoneState()
	{
		return new CheckBonusGameState();
	}

	private bool HasUnplayedAnimations()
	{
		return Animations.Find(a=>!a.RanOnce) != null;
	}
}

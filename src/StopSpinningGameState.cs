/*
 * Stops the reels after a spin on a schedule. EnterState sets one stop timer per reel, spacing
 * stops by SpinTimeBetweenEachStop and delaying anticipation reels with highlights, a buildup
 * sound and a speed change. Touching a reel stops it now, and spinning again stops all reels and
 * cancels pending effects. When every reel has reported OnSpinComplete, it moves to
 * PreBonusCheckAnimationState.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;

public class StopSpinningGameState : SlotsGameState
{
	private readonly List<int> InstantStops;
	private List<TimerEntry> StopTimers;
	private List<TimerEntry> EffectTimers;

	private int ReelsStopped;

	public StopSpinningGameState(List<int> instantStops = null, List<int> anticipateStops = null)
	{
		ReelsStopped = 0;

		InstantStops = instantStops;

		// A null list means no reel stops instantly.
		if (InstantStops == null) InstantStops = new List<int>();

	}

	public override void EnterState()
	{
		View.OnSpinComplete += new EventHandler<SpinCompleteEventArgs>(UIBridge_OnSpinComplete);
		View.OnReelTouched += new EventHandler<ReelTouchedEventArgs>(UIBridge_OnReelTouched);
		View.OnSpin += new EventHandler(View_OnSpin);

		SlotMachine.Config.ResetSymbolHitCounts();

		// Stop all the reels
		StopTimers = new List<TimerEntry>();
		EffectTimers = new List<TimerEntry>();

		float totalTime = 0;
		bool hasSoundFired = false;
		float minimumAnticipateTime = 0;
		bool anticipationYet = false;

		for (int i=0; i<SlotMachine.Config.ReelCount; i++)
		{
			if (LastSpin.Result.AnticipationReels.Contains(i))
			{
				anticipationYet = true;

				minimumAnticipateTime += SlotMachine.Config.AnticiationSpinTimeBetweenEachStop;

			}
			else
			{
				if (anticipationYet)
				{
					minimumAnticipateTime += SlotMachine.Config.SpinTimeBetweenEachStop;
				}
			}
		}

		for (int i=0;i<SlotMachine.Config.ReelCount;i++)
		{
			// Each iteration keeps its own copy, because the lambdas below would otherwise share
			// the loop variable and see its final value.
			int curIndex = i;

			// Instant-stop reels add no time to the schedule and stop at 0.
			if (!InstantStops.Contains(curIndex))
			{
				// An anticipation reel is highlighted at the previous stop time, and its own stop
				// is pushed back by the anticipation spacing. Only the first such reel starts the
				// buildup sound and speed change, half a second later. Example: spacing 0.3,
				// anticipation 1.5, anticipation on reel 2 of 4 gives stops at 0, 0.3, 2.1 and
				// 2.4.
				if (LastSpin.Result.AnticipationReels.Contains(i))
				{
					// Build Up Anticipation
					EffectTimers.Add(View.AddTimerEntry(totalTime, () => 
					{ 
						View.ShowReelHighlight(curIndex);
					}));

					if (!hasSoundFired)
					{

						EffectTimers.Add(View.AddTimerEntry(totalTime+0.5f, () => 
						{ 
							SlotsAudioManager.Instance.PlaySound("AnticipationBuildup", View.MachineName, 1);
							View.ChangeReelSpeeds(SlotMachine.Config.AnticipationSpinningSpeed); 
						}));

						hasSoundFired = true;

					}

					totalTime += SlotMachine.Config.AnticiationSpinTimeBetweenEachStop;
				}

				if (i != 0) totalTime += SlotMachine.Config.SpinTimeBetweenEachStop;
			}

			bool endsAnticipation = false;
			// The last reel of an anticipation run stops the buildup sound when it stops.
			if (LastSpin.Result.AnticipationReels.Contains(i) && !LastSpin.Result.AnticipationReels.Contains(i+1))
			{
				endsAnticipation = true;
			}

			// Rows on this reel that hold anticipating symbols, each listed once.
			List<Point2> anticipatingSymbols = LastSpin.Result.AnticipatingSymbols.FindAll(v => v.x == i);
			List<int> anticipatingRows = new List<int>();

			foreach (Point2 pt in anticipatingSymbols)
			{
				if (!anticipatingRows.Contains(Convert.ToInt32(pt.y)))
				{
					anticipatingRows.Add(Convert.ToInt32(pt.y));
				}
			}

			StopTimers.Add(View.AddTimerEntry(InstantStops.Contains(curIndex) ? 0f : totalTime, () =>	
			{
				if (endsAnticipation)
				{
					// Have to stop the buildup sound that's playing
					View.StopSounds();
				}

				View.StopSpinning(curIndex, false, anticipatingRows);
				View.HideAllHighlights();

			}));
		}

		base.EnterState();
	}

	void View_OnSpin(object sender, EventArgs e)
	{
		// Spinning again zeroes every stop timer, which are indexed by reel, and cancels
		// highlights and sounds not yet fired.
		for (int i=0;i<SlotMachine.Config.ReelCount;i++)
		{
			StopTimers[i].Time = 0;
		}

		foreach (TimerEntry entry in EffectTimers) entry.Valid = false;
	}

	public override void ExitState()
	{

		View.OnSpin -= new EventHandler(View_OnSpin);
		View.OnSpinComplete -= new EventHandler<SpinCompleteEventArgs>(UIBridge_OnSpinComplete);
		View.OnReelTouched -= new EventHandler<ReelTouchedEventArgs>(UIBridge_OnReelTouched);

		base.ExitState();
	}

	void UIBridge_OnReelTouched(object sender, ReelTouchedEventArgs e)
	{
		// Touching a reel moves only that reel's stop forward to now.
		StopTimers[e.ReelIndex].Time = 0;
	}

	void UIBridge_OnSpinComplete(object sender, SpinCompleteEventArgs e)
	{
		// Once the reels have stopped spinning, go into the next state
		ReelsStopped++;
		// Completions are counted rather than matched by reel, so the move happens on the last
		// stop in whatever order reels finish.
		if (ReelsStopped == SlotMachine.Config.ReelCount)
		{
			View.SpinningComplete();
			StateMachine.TransitionTo(new PreBonusCheckAnimationState());
		}
	}
}

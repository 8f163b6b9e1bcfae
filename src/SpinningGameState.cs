/*
 * Handles the spinning phase of a round. On entry it starts the reels, schedules the first stop,
 * and computes the spin result at once into LastSpin. It also scatters any granted resources onto
 * visible reel positions and updates stats, experience and the UI. The state moves to
 * StopSpinningGameState when the timer fires, when a reel is touched (that reel only) or when spin
 * is pressed (all reels).
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Engine;

public class SpinningGameState : SlotsGameState
{
    public SpinningGameState()
    {
    }

    public override void EnterState()
    {
        this.View.DragModeEnabled = false;
        this.GameLogic.LockSpinButton(0.2f);
        this.GameLogic.ToggleDoubleOrNothing(false);
        this.View.OnSpin += this.UIBridge_Spin;
        this.View.OnReelTouched += this.UIBridge_ReelTouched;
        // The timer entry is not removed on exit, so TimerComplete checks Active.
        this.View.AddTimerEntry(this.SlotMachine.Config.SpinTimeBeforeFirstStop, this.TimerComplete);
        this.View.StartSpinningAllReels();
		this.View.SpinningStarted();

        base.EnterState();

        // Computed before the spin; for example, 1000 credits and a bet of 50 show 950. It is used
        // only for the credit display of non-auto spins.
        double bank = this.User.Credits - this.User.BetAmount;
        if (!(StateMachine is AutoSpinSlotsStateMachine))
        {
            //keep track of how much currency flux for this machine
            UserManager.Instance.User.Stats.TrackOutflow(this.SlotMachine.Config.Name, this.User.BetAmount);
        }
        
        // Calculate exp from spin
        double xp = this.User.Exp;
        
        //Determine if we need to attempt bad logic on this spin
        int badLogicAttempts = 0;

        // Bad-logic attempts are set to 30 only during an auto-spin with exactly one FreeSpin left
        // and no winnings so far in the auto-spin run.
        if (StateMachine is AutoSpinSlotsStateMachine && this.User.GetResource("FreeSpin").Count == 1 && (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings == 0)
            badLogicAttempts = 30;

        bool forceManaged = SlotMachine.Config.IsManaged();
        
        this.LastSpin = this.SlotMachine.Spin(
            this.User.BetAmount, 
            this.User,
            GameConfig.Instance.CalculateLuck(this.User, UserManager.Instance.GetExperiment("E3")),
            badLogicAttempts, 
            UserManager.Instance.GetExpMultiplier(),
            false,
            forceManaged
        );
        StatsManager.Instance.FTUESpin();
        StatsManager.Instance.FTUECredits();
        // collect the resources granted by this spin
        List<Winning> resourceWinnings = this.LastSpin.Result.Winnings.FindAll(w => w is ResourceGrant);
        List<Resource> resourcesGranted = new List<Resource>();
        foreach (Winning w in resourceWinnings)
        {
            // Each grant keeps only its reward type as the name; no count is carried.
            resourcesGranted.Add(new Resource{ Name = w.Payout.RewardType });
        }

        //log HighRollerResourceCollect
        string[] resourceTypes = {"Lightning","Fire","Water"};
        // The event is logged only if at least one grant is one of the three types, and it then
        // reports the sum of each of the three across all winnings.
        Winning[] highRollerResources = resourceWinnings.Where<Winning>(w => resourceTypes.Contains(w.Payout.RewardType)).ToArray();
        if (highRollerResources.Length > 0)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("Lightning", this.LastSpin.AllWinnings().SumResource("Lightning"));
            parameters.Add("Fire", this.LastSpin.AllWinnings().SumResource("Fire"));
            parameters.Add("Water", this.LastSpin.AllWinnings().SumResource("Water"));
            StatsManager.Instance.LogEvent("HighRollerResourceCollect", parameters);
        }

        //randomize the locations of resources
        List<int> reelIndices = new List<int>();
        List<int> availableIndices = new List<int>();
        for (int i = 0; i < SlotMachine.Config.ReelCount; i++)
        {
            availableIndices.Add(i);
        }

        //pick random reels to place the treasure
        Random rand = new Random();
        for (int i = 0; i < resourcesGranted.Count; i++)
        {
            int newRandomReelIndex = availableIndices[rand.Next(availableIndices.Count)];
            reelIndices.Add(newRandomReelIndex);
            // Removing each chosen reel puts at most one resource on any reel; for example, 2
            // grants on 5 reels land on 2 different reels.
            availableIndices.Remove(newRandomReelIndex);
        }

        List<List<Resource>> reelResourceSymbols = new List<List<Resource>>();
        for (int i = 0; i < SlotMachine.Config.ReelCount; i++)
        {
            List<Resource> newReelSymbols = new List<Resource>();
            // Each reel's list is as long as its whole strip, not just its visible window, and
            // stays null where there is no resource.
            for (int j = 0; j < SlotMachine.Config.Layout[i].Count; j++)
            {
                newReelSymbols.Add(null);
            }
            reelResourceSymbols.Add(newReelSymbols);
        }

        for (int i = 0; i < reelIndices.Count; i++)
        {
            int index = reelIndices[i];
            // The random offset stays within the visible window and wraps around the strip end;
            // for example, a strip of 20 with final position 18, 3 visible symbols and offset 2
            // gives (18 + 2) % 20 = 0.
            int position = (LastSpin.Result.FinalPositions[index] + rand.Next(SlotMachine.Config.VisibleSymbolsPerReel)) % SlotMachine.Config.Layout[index].Count;
            reelResourceSymbols[index][position] = resourcesGranted[i];
        }

        //give this to the slot machine
        this.View.SetResourceGrantSymbols(reelResourceSymbols);

        //update sticky symbol behaviors
        if (!String.IsNullOrEmpty(this.SlotMachine.Config.StickyPattern))
        {
            List<StickySymbolBuff> stickies = new List<StickySymbolBuff>();
            List<Buff> validBuffs = User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
            foreach(Buff b in validBuffs)
            {
                // Only MeltingStickySymbolBuff instances are collected, and the animation is
                // queued only when there is at least one.
                if(b is MeltingStickySymbolBuff)
                {
                    stickies.Add(b as StickySymbolBuff);
                }
            }

            if (stickies.Count > 0)
            {
                View.DisplayAnimation(new UpdateStickySymbolsAnimation { Stickies = stickies });
            }
        }

        //Update Stats
        User.Stats.SpinCount++;

        if (!(StateMachine is AutoSpinSlotsStateMachine))
        {
            User.Stats.BetCount++;
            User.Stats.SumBets += User.BetAmount;

            if (!User.Stats.HasSpunOnceThisSession)
            {
                // The flag makes firstSpinClick log once per session.
                User.Stats.HasSpunOnceThisSession = true;
                StatsManager.Instance.LogEvent("firstSpinClick", new Dictionary<string, object> { { "playerLevel", User.Level.LevelNum.ToString() }, { "machine", SlotMachine.Config.Name }, { "betSize", User.BetAmount.ToString() } }, false, 0, true);
            }
        }

        //Update UI
        this.GameLogic.UI.UpdateExp(xp + this.LastSpin.Result.SpinExp);
        if (StateMachine is AutoSpinSlotsStateMachine)
        {
            this.GameLogic.UI.ShowFreeSpinCount(Convert.ToInt32(User.GetResource("FreeSpin").Count));
            this.GameLogic.UI.UpdateNotif(Convert.ToInt32(User.GetResource("FreeSpin").Count) + " Free Spins Left!");
        }
        else
        {
            this.GameLogic.UI.UpdateNotif("Playing " + SlotMachine.Config.Paylines.Count + " lines - Good Luck!");
            // For a paid spin the win display is reset to 0 and the credits show the balance minus
            // the bet.
            this.GameLogic.UI.UpdateWin(0, false, true);
            this.GameLogic.UI.UpdateCredits(bank, true);
        }
		
		// Experience pickups are shown only when the spin granted experience, with the count based
		// on the user's level.
		if(this.LastSpin.Result.SpinExp > 0)
		{
			this.GameLogic.UI.SpinExp(GameConfig.Instance.NumberOfXpDoobers(UserManager.Instance.User.Level.LevelNum, this.LastSpin.Result.SpinExp));
		}
    }
    public override void ExitState()
    {
        this.View.OnSpin -= this.UIBridge_Spin;
        this.View.OnReelTouched -= this.UIBridge_ReelTouched;
        base.ExitState();
    }

    public void TimerComplete()
    {
        // Without this check, a timer that fires after a reel touch or the spin button has already
        // moved on would start a second stop.
        if (this.Active)
        {
            this.StateMachine.TransitionTo(new StopSpinningGameState());
        }
    }

    private void UIBridge_ReelTouched(object sender, ReelTouchedEventArgs e)
    {
        this.StateMachine.TransitionTo(new StopSpinningGameState(new List<int> { e.ReelIndex }));
    }
    private void UIBridge_Spin(object sender, EventArgs e)
    {
        List<int> reels = new List<int>();
        // Lists every reel index so all reels stop at once.
        for (int i = 0; i < SlotMachine.Config.ReelCount; i++)
        {
            reels.Add(i);
        }
        this.StateMachine.TransitionTo(new StopSpinningGameState(reels));
    }
}

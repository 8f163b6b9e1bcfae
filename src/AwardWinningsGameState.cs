/*
 * Settles a finished spin. On entry it adds the spin's credits to the autospin total. Outside
 * autospin it also checks for a level-up and unlocks any high roller tier that the player's
 * credits now reach. It then builds the post-spin animation queue and hands it to
 * PlayPostSpinAnimationGameState. BuildAnimations puts that queue in a fixed order:
 * blocking-dialog wait, reel shift, experience grants, level-up and unlock dialogs, achievements,
 * sticky symbols, hidden wild swaps, win summary, ad, then per-line highlights. While building it,
 * the method also logs stats, reports scores, sets quest resources and marks sticky buffs as
 * animated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
public class AwardWinningsGameState : SlotsGameState
{
    public AwardWinningsGameState()
    {
    }

    public override void EnterState()
    {
        // Autospin runs keep their own running credit total, and each spin's credits are added
        // before anything else happens.
        if (StateMachine is AutoSpinSlotsStateMachine)
        {
            (StateMachine as AutoSpinSlotsStateMachine).TotalWinnings += LastSpin.AllWinnings().SumResource("Credits");
        }

        base.EnterState();

        float totalLockTime = 0;

        bool levelUp = false;
        HighRollerConfig highRollerUnlock = null;
        // Level-ups and high roller unlocks are checked only outside autospin, so during autospin
        // both stay false or null and no dialog is queued for them.
        if (!(StateMachine is AutoSpinSlotsStateMachine))
        {
            levelUp = User.CheckLevelUp();
            if (levelUp)
            {
                StatsManager.Instance.EndTimedEvent("levelUp");
                StatsManager.Instance.LogEvent("levelUp", new Dictionary<string, object>()
                {
                    { "level", User.Level.LevelNum.ToString() }
                },
                    true, 0L, true, 0d, StatTarget.All);
                StatsManager.Instance.Milestone("level_" + User.Level.LevelNum.ToString());

                // Inflow is tracked only for a level with a positive credit grant; the credit
                // display is refreshed either way.
                if (User.Level.CreditGrant > 0)
                {
                    UserManager.Instance.User.Stats.TrackInflow("levelUp", User.Level.CreditGrant);
                }
                GameLogic.UI.UpdateCredits(User.Credits, false);
            }

            // Every config is unlocked, with a resource of count 1, if the user lacks its unlock
            // key and the balance meets its CreditAmount; having the key stops it unlocking again.
            // If several unlock on one spin, only the last one is passed on for the dialog.
            // Example: a balance of 60000, with configs needing 50000 and 100000, unlocks only the
            // first.
            foreach (HighRollerConfig config in User.LastBundleConfig.HighRollerConfigs)
            {
                string unlockKey = config.GetUnlockKey();
                if (!User.Resources.ContainsKey(unlockKey) && User.Credits >= config.CreditAmount)
                {
                    UnityEngine.Debug.Log("Unlocking HighRoller: " + config.GetUnlockKey());
                    User.Resources.Add(unlockKey, new Resource() { Name = unlockKey, Count = 1 });
                    highRollerUnlock = config;
                }
            }
        }

        List<SlotAnimation> animations = BuildAnimations(levelUp, highRollerUnlock);
        if (animations.Count > 0)
        {
            // Only MegaWin and EpicWin summaries count here, not BigWin or FiveOfAKind.
            bool containsBigWin = animations.Find(a => a is AllWinningLinesAnimations && ((a as AllWinningLinesAnimations).BigWin == BigWinType.MegaWin || (a as AllWinningLinesAnimations).BigWin == BigWinType.EpicWin)) != null;
            if (containsBigWin)
            {
                StatsManager.Instance.FTUEBigWin();
            }

            StateMachine.TransitionTo(new PlayPostSpinAnimationGameState(animations));

            // The spin button stays locked for the sum of every queued animation's UILockTime,
            // e.g. 0.5, 2 and 0 give a 2.5 second lock.
            foreach (SlotAnimation anim in animations)
            {
                totalLockTime += anim.UILockTime;
            }

            GameLogic.LockSpinButton(totalLockTime);

            if (!(StateMachine is AutoSpinSlotsStateMachine))
            {
                // Winnings count as inflow under the machine's name only outside autospin.
                UserManager.Instance.User.Stats.TrackInflow(SlotMachine.Config.Name, LastSpin.AllWinnings().SumResource("Credits"));
            }
        }
        else
        {
            View.SaveUser();

            StateMachine.TransitionTo(new FinalizeSpinGameState());
        }
    }

    /// <summary>
    /// Returns the animations in play order, and its first entry is always WaitForBlockingDialog.
    /// Because it also logs events, reports scores, sets quest resources and flips UI toggles, each
    /// call repeats those effects.
    /// </summary>
    public List<SlotAnimation> BuildAnimations(bool levelUp, HighRollerConfig highRollerUnlock)
    {
        List<SlotAnimation> postAnimations = new List<SlotAnimation>();

        postAnimations.Add(new WaitForBlockingDialog());

        bool shiftReels = false;
        // Any non-zero shift on any reel selects the shift animation with all the shifts; all
        // zeros give the no-shift variant.
        foreach (int shift in LastSpin.Result.PositionShifts)
        {
            if (shift != 0)
            {
                shiftReels = true;
                break;
            }
        }

        if (shiftReels)
        {
            postAnimations.Add(new ShiftReelsAnimation(LastSpin.Result.PositionShifts));
        }
        else
        {
            postAnimations.Add(new NoShiftReelsAnimation());
        }

        bool wonCredits = false;
        // Only independent scatters that pay Exp and have not had double experience added get a
        // grant animation.
        List<Winning> expScatterWinnings = LastSpin.Result.Winnings.FindAll(w => w is WinningIndependantScatter && w.Payout.RewardType == "Exp" && !(w as WinningIndependantScatter).DoubleExpAdded);

        bool triggerExpBar = true;
        double spinExp = LastSpin.Result.SpinExp;

        // Only the first grant sets TriggerExpBar. Each grant's scaled count adds to the spin's
        // experience, e.g. SpinExp 20 plus grants of 5 and 10 gives 35, reported below as
        // Single_Spin_Diamonds.
        foreach (Winning expScatter in expScatterWinnings)
        {
            postAnimations.Add(new ExpGrantAnimation()
            {
                Item = expScatter as WinningIndependantScatter,
                Count = expScatter.Payout.GetScaledPayout(LastSpin.BetAmount, User).Count,
                TriggerExpBar = triggerExpBar,
                DoubleExp = false
            });
            triggerExpBar = false;

            spinExp += expScatter.Payout.GetScaledPayout(LastSpin.BetAmount, User).Count;
        }

        if (levelUp)
        {
            postAnimations.Add(new ShowLevelUpDialogAnimation() { Level = User.Level });
        }

        // The unlock already happened in EnterState; this only logs it and shows the dialog when
        // the HighRoller experiment value is above 0.
        if (highRollerUnlock != null && UserManager.Instance.GetExperiment("HighRoller") > 0)
        {
            StatsManager.Instance.LogEvent("HighRollerUnlock", new Dictionary<string, object>()
            {
                { "level", User.Level.LevelNum}
            },
                false, 0L, false, 0d, StatTarget.All);
            postAnimations.Add(new ShowHighRollerUnlockAnimation() { Config = highRollerUnlock });
        }

        // Achievement results are read only on machines configured as high roller.
        if (SlotMachine.Config.HighRoller)
        {
            List<Engine.Config.Achievement> completedAchievements = LastSpin.Result.CompletedAchievements;
            if (completedAchievements != null && completedAchievements.Count > 0)
            {
                foreach (Engine.Config.Achievement achievement in completedAchievements)
                {
                    postAnimations.Add(new ShowAchievementCompletedAnimation() { Achievement = achievement });

                    TimeSpan timeSinceAvailable = DateTime.UtcNow - (DateTime)User.Stats.HighRollerTierStartDate;
                    Dictionary<string, object> eventProps = new Dictionary<string, object>()
                    {
                        { "achievementName", achievement.Id },
                        { "spinsTotal", User.Stats.HighRollerTotalSpins },
                        { "spinsSinceAvailable", User.Stats.HighRollerTierSpins },
                        { "hoursTotalSinceAvailable", timeSinceAvailable.TotalHours }
                    };
                    StatsManager.Instance.LogEvent("HighRollerAchievementComplete", eventProps, false, 0L, false, 0d, StatTarget.All);
                }
            }

            List<Engine.Config.AchievementGroupReward> completedTierAchievements = LastSpin.Result.CompletedGroupAchievements;
            if (completedTierAchievements != null && completedTierAchievements.Count > 0)
            {
                foreach (Engine.Config.AchievementGroupReward tierReward in completedTierAchievements)
                {
                    postAnimations.Add(new ShowAchievementTierCompletedAnimation() { AchievementReward = tierReward });

                    Dictionary<string, object> eventProps = new Dictionary<string, object>()
                    {
                        { "tier", tierReward.Group },
                        { "spinsTotal", User.Stats.HighRollerTotalSpins },
                        { "spinsSinceAvailable", User.Stats.HighRollerTierSpins }
                    };
                    StatsManager.Instance.LogEvent("HighRollerTierComplete", eventProps, false, 0L, false, 0d, StatTarget.All);
                }

                // Tier counters reset only after every tier event is logged, so those events carry
                // the pre-reset spin count; the reset runs once even when several tiers complete.
                User.Stats.HighRollerTierSpins = 0;
                User.Stats.HighRollerTierStartDate = DateTime.UtcNow;
            }
        }
        // Sticky handling runs only on machines with a non-empty StickyPattern, and super stack
        // buffs are left out even though they are sticky buffs.
        if (!String.IsNullOrEmpty(SlotMachine.Config.StickyPattern))
        {
            List<StickySymbolBuff> stickies = new List<StickySymbolBuff>();

            List<Buff> buffs = User.BuffManager.GetValidActiveBuffs(SlotMachine.Config.Name, SlotMachine.Config.BetResource);
            foreach (Buff buff in buffs)
            {
                if (buff is StickySymbolBuff && !(buff is SuperStackSymbolBuff))
                {
                    stickies.Add(buff as StickySymbolBuff);
                }
            }

            if (stickies.Find(s => !s.Animated) != null)
            {
                // apply - animate any that are not already animated
                postAnimations.Add(new ApplyStickySymbolsAnimation() { Stickies = stickies });
                // Marking every sticky as animated sends the next spin with the same buffs down
                // the idle branch.
                foreach (StickySymbolBuff sticky in stickies)
                {
                    sticky.Animated = true;
                }
            }
            else if (stickies.Count > 0)
            {
                // idle - not animating on first display
                postAnimations.Add(new LockStickySymbolsAnimation() { Stickies = stickies });
            }
        }

        // Collects each HiddenWild that is part of a paying match on a winning line, meaning it is
        // among the line's first Payout.Count symbols. Each grid cell is kept once, even if
        // several lines use it. Example: with Payout.Count 3, symbols 0 to 2 are checked and a
        // HiddenWild in slot 4 is ignored.
        List<SymbolWithPosition> hiddenSymbolWilds = new List<SymbolWithPosition>();
        foreach (Winning win in LastSpin.Result.Winnings)
        {
            if (win is WinningLine)
            {
                WinningLine line = win as WinningLine;
                for (int i = 0; i < line.Symbols.Count; i++)
                {
                    SymbolWithPosition sym = line.Symbols[i];
                    if (line.Payout.Count > i && sym.Symbol.Type == "HiddenWild")
                    {
                        if (hiddenSymbolWilds.Find(s => s.x == sym.x && s.y == sym.y) == null)
                        {
                            hiddenSymbolWilds.Add(sym);
                        }
                    }
                }
            }
        }

        if (hiddenSymbolWilds.Count > 0)
        {
            postAnimations.Add(new SwapSymbolAnimation(hiddenSymbolWilds));
        }

        // Keeps only line and scatter wins paying Credits and orders them by Payout.Amount,
        // largest first, e.g. 50, 200, 10 becomes 200, 50, 10.
        List<Winning> creditWins = LastSpin.Result.Winnings.FindAll(w => (w is WinningLine || w is WinningScatter) && w.Payout.RewardType == "Credits");
        creditWins.Sort(delegate(Winning a, Winning b)
        {
            if (a.Payout.RewardType == b.Payout.RewardType)
            {
                return -a.Payout.Amount.CompareTo(b.Payout.Amount);
            }
            else if (a.Payout.RewardType == "Credits")
            {
                return -1;
            }
            else return 1;
        });

        List<WinningLine> winLines = new List<WinningLine>();
        List<WinningScatter> winScatters = new List<WinningScatter>();
        bool fiveOfAKind = false;

        // Any credit line whose payout count is exactly 5 marks the spin as five of a kind.
        foreach (Winning win in creditWins)
        {
            if (win is WinningLine)
            {
                winLines.Add(win as WinningLine);
                if ((win as WinningLine).Payout.Count == 5)
                {
                    fiveOfAKind = true;
                }
            }
            else if (win is WinningScatter)
            {
                winScatters.Add(win as WinningScatter);
            }
        }

        if (LastSpin.AllWinnings().SumResource("Credits") > 0)
        {
            wonCredits = true;

            bool autoSpin = false;

            if (StateMachine is AutoSpinSlotsStateMachine)
            {
                autoSpin = true;
            }

            // The tier starts at FiveOfAKind if that was set, and a payout above bet times a
            // threshold overrides it. A threshold counts only when it is positive, Mega and Epic
            // are tested only after BigWin is reached, and Epic is tested last so it wins.
            // Example: bet 100, thresholds 10, 25 and 50, payout 3000 gives MegaWin.
            BigWinType bigWinType = BigWinType.Not;

            if (fiveOfAKind)
                bigWinType = BigWinType.FiveOfAKind;

            double billboardPayout = LastSpin.AllWinnings().SumResource("Credits");

            if (SlotMachine.Config.BigWinThreshold > 0 && billboardPayout > LastSpin.BetAmount * SlotMachine.Config.BigWinThreshold)
            {
                bigWinType = BigWinType.BigWin;

                if (SlotMachine.Config.MegaWinThreshold > 0 && billboardPayout > LastSpin.BetAmount * SlotMachine.Config.MegaWinThreshold)
                {
                    bigWinType = BigWinType.MegaWin;
                }

                if (SlotMachine.Config.UltraWinThreshold > 0 && billboardPayout > LastSpin.BetAmount * SlotMachine.Config.UltraWinThreshold)
                {
                    bigWinType = BigWinType.EpicWin;
                }
            }

            if (bigWinType != BigWinType.Not)
            {
                // Every tiered win, five of a kind included, reports the total converted to int to
                // the highest-win leaderboard.
                LeaderboardManager.Instance.ReportScore(Convert.ToInt32(LastSpin.AllWinnings().SumResource("Credits")), PlatformConstants.HIGHEST_WIN_LEADERBOARD_NAME);
            }

            string sound = null;

            // Mega and Epic wins get no sound here. Otherwise the first winning in the unsorted
            // result list supplies its symbol's match sound, falling back to the machine's sound
            // for the total and bet.
            if (bigWinType != BigWinType.MegaWin && bigWinType != BigWinType.EpicWin)
            {
                Winning sampleWin = null;
                if (LastSpin.Result.Winnings.Count > 0)
                {
                    sampleWin = LastSpin.Result.Winnings[0];
                }

                if (sampleWin == null || sampleWin.Payout == null || sampleWin.Payout.Symbol == null || String.IsNullOrEmpty(sampleWin.Payout.Symbol.MatchSound))
                {
                    sound = SlotMachine.Config.GetWinSound(LastSpin.AllWinnings().SumResource("Credits"), LastSpin.BetAmount);
                }
                else
                {
                   sound = sampleWin.Payout.Symbol.MatchSound;
                }
            }

            postAnimations.Add(new AllWinningLinesAnimations(winLines, winScatters, LastSpin.AllWinnings().SumResource("Credits"), autoSpin, bigWinType, sound));

            // The multiplier is total over bet, e.g. 500 credits on a bet of 50 gives 10; the same
            // value feeds the rate-app flow.
            double winMultiplier = billboardPayout / LastSpin.BetAmount;
            UserManager.Instance.SetQuestResource("Single_Spin_Multiplier", winMultiplier, false);
            GameLogic.TryRateAppFlow(winMultiplier);
            UserManager.Instance.SetQuestResource("Single_Spin_Absolute", billboardPayout, false);

            // This stores per-game, total won
            UserManager.Instance.SetQuestResource(SlotMachine.Config.Name + "_Credits_Earned", billboardPayout, true);

            // Clearing the flag before queuing means a pending post-bonus ad is queued only once.
            if (AdManager.Instance.WaitingForPostBonusAd == true)
            {
                AdManager.Instance.WaitingForPostBonusAd = false;

                postAnimations.Add(new ShowPostWinAd());
            }
        }

        // Per-line highlights are queued in sorted order, and only when not autospinning.
        if (!Autospinning)
        {
            foreach (Winning win in creditWins)
            {
                if (win is WinningLine)
                {
                    postAnimations.Add(new WinningLineAnimation(win as WinningLine, LastSpin.BetAmount, User));
                }
                else if (win is WinningScatter)
                {
                    postAnimations.Add(new WinningScatterAnimation(win as WinningScatter, LastSpin.BetAmount, User));
                }
            }
        }
        
        // A spin without credits under autospin gets a 0.4 second spacer.
        if (!wonCredits)
        {
            if (Autospinning || StateMachine is AutoSpinSlotsStateMachine)
            {
                postAnimations.Add(new SpacerAnimation(0.4f));
            }
        }

        // A win sets Concurrent_Win with the true flag and Concurrent_Loss to 0, and a loss does
        // the reverse; double-or-nothing is offered only outside autospin.
        if(wonCredits)
        {
            UserManager.Instance.SetQuestResource("Concurrent_Win", 1, true);
            UserManager.Instance.SetQuestResource("Concurrent_Loss", 0, false);

            if (!(StateMachine is AutoSpinSlotsStateMachine))
            {
                GameLogic.ToggleDoubleOrNothing(true);
                GameLogic.ToggleWatchToEarn(false);
            }
        }
        else
        {
            UserManager.Instance.SetQuestResource("Concurrent_Loss", 1, true);
            UserManager.Instance.SetQuestResource("Concurrent_Win", 0, false);
        }

        UserManager.Instance.SetQuestResource("Single_Spin_Diamonds", spinExp, false);

        return postAnimations;
    }

}

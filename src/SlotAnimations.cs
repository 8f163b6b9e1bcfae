/*
 * Data objects that describe animations for the slot view to play. The base class sets the
 * defaults: loopable, not mandatory, no duration, no notification text and no UI lock. Each
 * subclass sets its own timing and flags and carries the data that animation needs. Several
 * dialog-style animations set Duration to -1.
 */
using System;
using System.Collections.Generic;
using Engine;

public class SlotAnimation
{
    public SlotAnimation()
    {
        this.RanOnce = false;
        this.Mandatory = false;
        this.CanLoop = true;
        this.Duration = 0;
        this.Notif = null;
        // UILockTime stays 0 unless a subclass sets it, so by default an animation does not lock
        // the UI.
        this.UILockTime = 0;
    }

    public Boolean RanOnce { get; set; }
    public Boolean CanLoop { get; set; }
    public Boolean Mandatory { get; set; }
    public Single Duration { get; set; }
    public String Notif { get; set; }
    public Single UILockTime { get; set; }
}

public class WinningLineAnimation : SlotAnimation
{
    public WinningLineAnimation(WinningLine line, double betAmount, User user)
    {
        this.Line = line;
        // The reward is the Count of the payout scaled by bet, user and line multiplier.
        this.Reward = Line.Payout.GetScaledPayout(betAmount, user, line.Multiplier).Count;
        // Example: a payout of 3 symbols named Cherry with a reward of 50 gives "3 x Cherry pays
        // 50!".
        this.Notif = Line.Payout.Count + " x " + Line.Payout.Symbol.Name + " pays " + this.Reward + "!";

        this.Duration = 1.5f;
    }

    public WinningLine Line { get; set; }
    public Double Reward { get; set; }
}

public class AllWinningLinesAnimations : SlotAnimation
{
    public AllWinningLinesAnimations(List<WinningLine> lines, List<WinningScatter> scatters, double totalWinnings, bool deltas, BigWinType bigWin, string winSound)
    {
        this.Reward = totalWinnings;
        this.WinSound = winSound;
        this.Lines = lines;
        this.Scatters = scatters;
        this.Duration = 2f;
        this.Deltas = deltas;
        // The combined win animation never loops, unlike the single-line one.
        this.CanLoop = false;
		
        this.BigWin = bigWin;
        // Big wins lengthen the animation and lock the UI for that whole time: 4 seconds for
        // FiveOfAKind or BigWin, 6 for MegaWin and 7.68 for EpicWin. Any other type keeps 2
        // seconds with no UI lock.
        if(this.BigWin == BigWinType.FiveOfAKind || bigWin == BigWinType.BigWin)
        {
            Single duration = 4f;
			this.Duration = duration;
			this.UILockTime = duration;
        }
        else if (this.BigWin == BigWinType.MegaWin)
        {
            Single duration = 6f;
			this.Duration = duration;
			this.UILockTime = duration;
        }
        else if (this.BigWin == BigWinType.EpicWin)
        {
            Single duration = 7.68f;
			this.Duration = duration;
			this.UILockTime = duration;
        }
    }

    public List<WinningLine> Lines { get; set; }
    public List<WinningScatter> Scatters { get; set; }
    public Double Reward { get; set; }
    public Boolean Deltas { get; set; }
    public BigWinType BigWin { get; set; }
    public String WinSound { get; set; }
}

public class WinningScatterAnimation : SlotAnimation
{
    public WinningScatterAnimation(WinningScatter scatter, double betAmount, User user)
    {
        this.Scatter = scatter;
        // Scatters are always scaled with a multiplier of 1, unlike lines, which use their own
        // multiplier.
        this.Reward = Scatter.Payout.GetScaledPayout(betAmount, user, 1).Count;
        this.Notif = Scatter.Payout.Count + " x " + Scatter.Payout.Symbol.Name + " pays " + this.Reward + "!";

        this.Duration = 1.5f;
    }

    public WinningScatter Scatter { get; set; }
    public Double Reward { get; set; }
}

public class BonusSymbolTriggeredAnimation : SlotAnimation
{
    public BonusSymbolTriggeredAnimation(Symbol symbol)
    {
        this.Symbol = symbol;
        this.Duration = 3;
    }

    public Symbol Symbol { get; set; }
}

public class SpinExpGrantAnimation : SlotAnimation
{
    public SpinExpGrantAnimation()
    {
        this.CanLoop = false;
    }
}

public class ExpGrantAnimation : SlotAnimation
{
    public ExpGrantAnimation()
    {
        this.CanLoop = false;
        // Duration stays 0, but the UI is still locked for half a second.
        this.UILockTime = 0.5f;
    }

    public WinningIndependantScatter Item { get; set; }
    public Double Count { get; set; }
    public Boolean TriggerExpBar { get; set; }
    public Boolean DoubleExp { get; set; }
}

public class ShowStaticDialogAnimation : SlotAnimation
{
    public ShowStaticDialogAnimation(String name)
    {
        this.DialogName = name;
        this.CanLoop = false;
        this.Duration = 3f;
        this.UILockTime = 3f;
    }

    public String DialogName { get; set; }
}

public class ShowLevelUpDialogAnimation : SlotAnimation
{
    public ShowLevelUpDialogAnimation()
    {
        this.CanLoop = false;
        this.Duration = -1;
    }

    public Level Level { get; set; }
}

public class ShowHighRollerUnlockAnimation : SlotAnimation
{
    public ShowHighRollerUnlockAnimation()
    {
        this.Duration = -1;
        // Mandatory is set here, on the achievement animations and on the sticky-symbol
        // animations.
        this.Mandatory = true;
        this.CanLoop = false;
    }

    public HighRollerConfig Config { get; set; }
}

public class ShowAchievementCompletedAnimation : SlotAnimation
{
    public ShowAchievementCompletedAnimation()
    {
        this.Duration = -1;
        this.Mandatory = true;
        this.CanLoop = false;
    }
    public Engine.Config.Achievement Achievement { get; set; }
}

public class ShowAchievementTierCompletedAnimation : SlotAnimation
{
    public ShowAchievementTierCompletedAnimation()
    {
        this.Duration = -1;
        this.Mandatory = true;
        this.CanLoop = false;
    }
    public Engine.Config.AchievementGroupReward AchievementReward { get; set; }
}

public class WaitForBlockingDialog : SlotAnimation
{
    public WaitForBlockingDialog()
    {
        this.CanLoop = false;
        this.Duration = -1;
    }
}

public class ShowFreeSpinSummaryDialogAnimation : SlotAnimation
{
    public ShowFreeSpinSummaryDialogAnimation()
    {
        this.CanLoop = false;
        this.Duration = 2f;
    }

    public Double TotalWinnings { get; set; }
}

public class SpacerAnimation : SlotAnimation
{
    public SpacerAnimation(Single time)
    {
        this.CanLoop = false;
        this.Duration = time;
    }
}

public class DoubleExpBannerAnimation : SlotAnimation
{
    public DoubleExpBannerAnimation()
    {
        this.CanLoop = false;
        this.Duration = 1.5f;
    }
}
public class ApplyStickySymbolsAnimation : SlotAnimation
{
    public ApplyStickySymbolsAnimation()
    {
        this.CanLoop = false;
        // Apply and Update take 1 second and lock the UI for that second; Lock has zero duration.
        this.Mandatory = true;
        this.Duration = 1f;
        this.UILockTime = 1f;
    }


    public List<StickySymbolBuff> Stickies;
}

public class LockStickySymbolsAnimation : SlotAnimation
{
    public LockStickySymbolsAnimation()
    {
        this.CanLoop = false;
        this.Mandatory = true;
        this.Duration = 0;
        this.UILockTime = 0;
    }

    public List<StickySymbolBuff> Stickies;
}

public class UpdateStickySymbolsAnimation : SlotAnimation
{
    public UpdateStickySymbolsAnimation()
    {
        this.CanLoop = false;
        this.Mandatory = true;
        this.Duration = 1f;
        this.UILockTime = 1f;
    }


    public List<StickySymbolBuff> Stickies;
}

public class SwapSymbolAnimation : SlotAnimation
{
    public SwapSymbolAnimation(List<SymbolWithPosition> targets)
    {
        this.Targets = targets;
        this.CanLoop = false;
        // Each target adds 0.2 seconds to a 2-second base; for example, 5 targets give 3 seconds,
        // all of it with the UI locked.
        this.Duration = 2f + 0.2f * targets.Count;
        this.UILockTime = this.Duration;
    }

    public List<SymbolWithPosition> Targets { get; set; }
}

public class ShiftReelsAnimation : SlotAnimation
{
    public ShiftReelsAnimation(List<int> shifts)
    {
        this.Shifts = shifts;
        this.CanLoop = false;
        this.Duration = 0;
        // Duration becomes the largest absolute shift; shifts of 2, -3 and 1 give 3, and an empty
        // list leaves 0.
        foreach (int shift in shifts)
        {
            if (Math.Abs(shift) > this.Duration)
            {
                this.Duration = Math.Abs(shift);
            }
        }
        this.UILockTime = this.Duration;
    }

    public List<int> Shifts { get; set; }
}

public class NoShiftReelsAnimation : SlotAnimation
{
    public NoShiftReelsAnimation()
    {
        this.CanLoop = false;
        this.Duration = 0;
        this.UILockTime = this.Duration;
    }
}


public class ShowPostWinAd : SlotAnimation
{
    public ShowPostWinAd()
    {
        this.CanLoop = false;
        this.Duration = 0;
        this.UILockTime = this.Duration;
    }
}

public class ResouceGrantAnimation : SlotAnimation
{
    public Resource Resource;
    public int ReelIndex;
    public int ReelPos;

    public ResouceGrantAnimation()
    {
        this.CanLoop = false;
        this.Duration = 0;
        this.UILockTime = 0;
    }
}

public class DelayAnimation : SlotAnimation
{
	public DelayAnimation(float time, bool lockUI = true)
	{
		this.CanLoop = false;
		this.Duration = time;
		// With lockUI false the delay still runs its full time but leaves the UI usable.
		if(lockUI)
		{
			this.UILockTime = time;
		}
		else
		{
			this.UILockTime = 0;
		}
	}
}

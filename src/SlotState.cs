/*
 * Runs the entry step of two bonus-round states. On entering, each asks its bonus machine for
 * every outcome at once, hands the outcomes to the view for playback, totals the credit winnings
 * on the shared state machine, and grants the rewards before the round is shown. BonusState gives
 * typed access to the view, machine and user held by the owning BonusStateMachine. Both states
 * zero the Bonus and EndBonus counters on entry.
 */
using System.Collections.Generic;
using System.Linq;

using Engine;

public class BonusState : BaseState {

    /// <summary>
    /// Each accessor casts StateMachine with as, so under any other machine type it yields null and
    /// the caller's next member access throws.
    /// </summary>
    public IBonusView View { get { return (StateMachine as BonusStateMachine).View; } }

    public BonusMachine Machine { get { return (StateMachine as BonusStateMachine).Machine; } }

    public User User { get { return (StateMachine as BonusStateMachine).User; } }

}

public class PickRandomGameState : BonusState {
    override public void EnterState() {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        Queue<Resource> winningsQueue, prepickedWinningsQueue;

        winningsQueue = (Machine as PickRandomBonusMachine).BuildWinnings(User.BetAmount, out prepickedWinningsQueue);
        
        (View as IPickRandomBonusView).InitWinnings(winningsQueue, prepickedWinningsQueue);

        double winnings = 0;

        // Only resources named Credits count toward TotalWinnings; resources of other types are
        // still granted below.
        foreach (var resource in winningsQueue)
        {
            if (resource.Name == "Credits")
            {
                winnings = winnings + resource.Count;
            }
        }

        (StateMachine as BonusStateMachine).TotalWinnings = winnings;

        User.UpdateResources(winningsQueue.ToList());
        User.DrainWinPoints(winningsQueue.ToList());
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }

    override public void ExitState() {
        base.ExitState();
    }
}

public class WheelGameState : BonusState {
    override public void EnterState() {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        Queue<WheelResult> results = (Machine as WheelBonusMachine).GetResults(UserManager.Instance.User.BetAmount);
        List<WheelPosition> positions = (Machine as WheelBonusMachine).GetPositions();
        (View as WheelBonusView).InitSteps(results, positions);

        double winnings = 0;

        List<Resource> winningsList = new List<Resource>();

        foreach (WheelResult result in results)
        {
            // Wheel results are multiples of the bet: a bet of 50 with a Winning of 3 adds 150
            // credits.
            winnings = winnings + (result.Winning * UserManager.Instance.User.BetAmount);
            winningsList.Add(new Resource() { Name = "Credits", Count = result.Winning * UserManager.Instance.User.BetAmount });
        }

        (StateMachine as BonusStateMachine).TotalWinnings = winnings;

        User.UpdateResources(winningsList);
        User.DrainWinPoints(winningsList);
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }

    override public void ExitState() {
        base.ExitState();
    }
}

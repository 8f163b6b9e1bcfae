/*
 * Runs the pachinko bonus from view events. Entry clears the bonus counters and the running total,
 * hooks the reward event and starts the view with the bet and ball count; exit unhooks the event.
 */
using Engine;

public class PachinkoBonusState : BonusState
{
    public PachinkoBonusState() : base() { }

    public override void EnterState()
    {
        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        (View as PachinkoBonusView).OnReward += PachinkoBonusState_OnReward;
        (View as PachinkoBonusView).Init(UserManager.Instance.User.BetAmount, (Machine as PachinkoBonusMachine).GetBallCount());

        base.EnterState();
    }

    private void PachinkoBonusState_OnReward(PachinkoReward reward)
    {
        User.UpdateResource(reward.Reward);

        // Every reward is credited, but only Credits rewards count toward the reported bonus
        // total.
        if (reward.Reward.Name == "Credits")
        {
            (StateMachine as BonusStateMachine).TotalWinnings += reward.Reward.Count;
        }
    }

    public override void ExitState()
    {
        (View as PachinkoBonusView).OnReward -= PachinkoBonusState_OnReward;
        base.ExitState();
    }
}

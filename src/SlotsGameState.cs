/*
 * Base for states run under a SlotsStateMachine, exposing its machine, view, last spin, user and
 * logic as properties. AttemptSpin moves to SpinningGameState after making sure the bet fits the
 * user's credits. If no bet fits, it shows the out-of-credits dialog and goes back to idle
 * instead. TriggerDoubleOrNothing switches the toggles and moves to a wait state ahead of the
 * big-win check.
 */
using System;
using System.Collections.Generic;
using Engine;

public class SlotsGameState : BaseState
{
    public SlotsGameState()
    {
    }

    /// <summary>
    /// Each property casts StateMachine with as, so under any other machine type the cast yields
    /// null and the access throws.
    /// </summary>
    public SlotMachine SlotMachine { get { return (this.StateMachine as SlotsStateMachine).SlotMachine; } }
    public SlotMachineView View { get { return (this.StateMachine as SlotsStateMachine).View; } }
    public Spin LastSpin { get { return (this.StateMachine as SlotsStateMachine).LastSpin; } set { (this.StateMachine as SlotsStateMachine).LastSpin = value; } }
    public User User { get { return (this.StateMachine as SlotsStateMachine).User; } }
    public GameLogic GameLogic { get { return (this.StateMachine as SlotsStateMachine).GameLogic; } }
    public Boolean Autospinning { get { return (this.StateMachine as SlotsStateMachine).Autospinning; } }

    public void AttemptSpin()
    {
        // Auto-spins skip the bet check entirely.
        if (StateMachine is AutoSpinSlotsStateMachine)
        {
            this.StateMachine.TransitionTo(new SpinningGameState());
        }
        else
        {
            double newBetValue;
            if (this.AutoAdjustBet(out newBetValue))
            {
                // The bet value returned by UserManager.SetBet becomes the game logic's bet.
                this.GameLogic.Bet = UserManager.Instance.SetBet(newBetValue);
                this.StateMachine.TransitionTo(new SpinningGameState());
            }
            else
            {
                this.GameLogic.UI.DisplayOutOfCreditsDialog();
                StatsManager.Instance.LogEvent("outOfCredits", new Dictionary<string, object> {  { "level", User.Level.LevelNum.ToString() } }, false, 0, true);
                // A fresh IdleGameState is entered, which subscribes its handlers again.
                this.StateMachine.TransitionTo(new IdleGameState());
            }
        }
    }


    public bool AutoAdjustBet(out double newValue)
    {
        // A current bet equal to the credits still counts as affordable.
        double currentBet = UserManager.Instance.User.BetAmount;
        newValue = 0;

        //See if they can spin with it
        if (currentBet > UserManager.Instance.User.Credits)
        {
            List<Bet> bets = this.SlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
            double credits = UserManager.Instance.User.Credits;

            Int32 index = 0;
            // Takes the entry just before the first bet larger than the credits, or the last entry
            // if none is larger. Example: bets 10, 50 and 100 with 60 credits reach 100 at index
            // 2, so index becomes 1 and the new bet is 50.
            for (Int32 i = 0; i < bets.Count; i++)
            {
                if (bets[i].BetAmount > credits)
                {
                    index = i - 1;
                    break;
                }
                else
                    index = i;
            }

            //Not at the start of the list
            if (index >= 0)
            {
                newValue = bets[index].BetAmount;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            //They have enough credits for this bet
            newValue = currentBet;
            return true;
        }
    }

    public void TriggerDoubleOrNothing()
    {
        GameLogic.ToggleDoubleOrNothing(false);
        GameLogic.ToggleWatchToEarn(true);
        this.View.RaiseDouble();
        // The wait state is given a CheckForBigWinAnimationState to hold.
        this.StateMachine.TransitionTo(new WaitGameState(new CheckForBigWinAnimationState()));

    }
}

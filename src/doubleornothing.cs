/*
 * Runs the double-or-nothing gamble as alternating choice and result states. Each choice state
 * waits for one view action and hands it to a new result state. The result either ends at once
 * when the player takes the winnings, or doubles or quads the stake through the machine and shows
 * the drawn card. After the display it loops back to a choice with the bet number raised by one.
 * The starting amount rides along unchanged so the end settles only the net change.
 */
using System.Collections.Generic;
using Engine;

public class DoubleOrNothingChoiceState : BonusState
{
    double currentWinnings;
    /// <summary>
    /// Amount before any gamble, kept across every state for the final settlement.
    /// </summary>
    double startingWinnings;
    int betNumber;

    public DoubleOrNothingChoiceState(double winnings, double start, int number)
    {
        betNumber = number;

        currentWinnings = winnings;
        startingWinnings = start;
    }

    public override void EnterState()
    {
        base.EnterState();
        (View as DoubleOrNothingView).OnAction += DoubleOrNothingChoiceState_OnAction;

        // Only the first round, bet number 0, logs the entry event.
        if (betNumber == 0) {
            StatsManager.Instance.LogEvent("DoubleOrNothingEnter", new Dictionary<string, object> {
                {"startingBet", StatsManager.Instance.getCreditsBucketForBets(startingWinnings)}
            });
        }
    }

    private void DoubleOrNothingChoiceState_OnAction(DoubleOrNothingAction action)
    {
        StateMachine.TransitionTo(new DoubleOrNothingResultState(action, currentWinnings, startingWinnings, betNumber));
    }

    public override void ExitState()
    {
        base.ExitState();
        (View as DoubleOrNothingView).OnAction -= DoubleOrNothingChoiceState_OnAction;
    }
}

public class DoubleOrNothingResultState : BonusState
{
    DoubleOrNothingAction userAction;
    double currentWinnings;
    double startingWinnings;
    int betNumber;

    public DoubleOrNothingResultState(DoubleOrNothingAction action, double winnings, double start, int number)
    {
        userAction = action;
        currentWinnings = winnings;
        startingWinnings = start;
        betNumber = number;
    }

    public override void EnterState()
    {
        base.EnterState();

        // Taking the winnings settles without drawing a card, so no display event is awaited.
        if (userAction.TakeWinnings)
        {
            End();
        }
        else
        {
            DoubleOrNothingCard card;
            double winnings = 0;
            (View as DoubleOrNothingView).OnDisplayCompleted += DoubleOrNothingResultState_OnDisplayCompleted;
            if (userAction.DoubleSelection != DoubleOrNothingColor.None)
            {
                // betNumber == 0 tells the machine this is the first bet; the result amount comes
                // back through winnings and replaces the stake.
                card = (Machine as DoubleOrNothingMachine).Double(User.DoubleOrNothingData, userAction.DoubleSelection, currentWinnings, User.BetAmount, betNumber == 0, UserManager.Instance.GetExperiment("DON"), out winnings);
                currentWinnings = winnings;
                (View as DoubleOrNothingView).DisplayValue(card, currentWinnings == 0);
            }
            else if (userAction.QuadSelection != DoubleOrNothingCard.None)
            {
                card = (Machine as DoubleOrNothingMachine).Quad(User.DoubleOrNothingData, userAction.QuadSelection, currentWinnings, User.BetAmount, betNumber == 0, UserManager.Instance.GetExperiment("DON"), out winnings);
                currentWinnings = winnings;
                (View as DoubleOrNothingView).DisplayValue(card, currentWinnings == 0);
            }
        }
    }

    private void End()
    {
        // The net change, not the total, is credited: starting at 500 and ending at 2000 adds
        // 1500, while losing everything from 500 gives -500 and removes 500.
        double delta = currentWinnings - startingWinnings;
        User.UpdateResource(new Resource() { Name = "Credits", Count = delta });
        if (delta > 0)
        {
            User.Stats.TrackInflow("DoubleOrNothing", delta);
        }
        else if (delta < 0)
        {
            User.Stats.TrackOutflow("DoubleOrNothing", -delta);
            // Both bounds are exclusive, so a loss of exactly 10000 or exactly 100000 fires
            // neither hook.
            if ((-delta) > 10000 && (-delta) < 100000)
            {
                AdManager.Instance.TriggerAdHook("sale_after_megabet_loss_small");
            }
            else if ((-delta) > 100000)
            {
                AdManager.Instance.TriggerAdHook("sale_after_megabet_loss_big");
            }
        }
        
        (StateMachine as BonusStateMachine).TotalWinnings = delta;

        StatsManager.Instance.LogEvent("DoubleOrNothingExit", new Dictionary<string, object> {
            {"loss", (currentWinnings == 0).ToString()},
            {"bets", betNumber.ToString()}
        });

        (View as DoubleOrNothingView).GameOver(currentWinnings == 0);
    }

    private void DoubleOrNothingResultState_OnDisplayCompleted()
    {
        (View as DoubleOrNothingView).UpdatePrompts(currentWinnings);
        // A zero result ends the gamble, and bet numbers 0 to 4 allow at most five gambles before
        // End runs.
        if (currentWinnings == 0 || betNumber == 4)
        {
            End();
        }
        else
        {
            StateMachine.TransitionTo(new DoubleOrNothingChoiceState(currentWinnings, startingWinnings, betNumber + 1));
        }
    }

    public override void ExitState()
    {
        base.ExitState();
        (View as DoubleOrNothingView).OnDisplayCompleted -= DoubleOrNothingResultState_OnDisplayCompleted;
    }
}

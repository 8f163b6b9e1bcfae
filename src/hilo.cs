/*
 * Plays the hi-lo bonus as start, choice and result states. The start state shows the reward
 * table, draws a first value with no filter and moves on once it is displayed. Each choice state
 * waits for higher or lower, and each result draws the next value, with a different filter near
 * the last picks. A correct guess advances the step count into a new choice state, while a wrong
 * one pays the reward for the steps already won and ends the game.
 */
using Engine;

public class StartHiLoState : BonusState {
    int CurValue = 0;

    public StartHiLoState() : base() { }

    public override void EnterState() {
        (View as HiLoBonusView).Init((Machine as HiLoBonusMachine).GetRewards(User.BetAmount));

        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        (Machine as HiLoBonusMachine).GetNextValue(0, HiLoChoice.Equal, HiLoNextFilter.None, out CurValue);
        (View as HiLoBonusView).DisplayValue(CurValue, true, true);
        (View as HiLoBonusView).OnDisplayCompleted += StartHiLoState_DisplayCompleted;
        (View as HiLoBonusView).SetButtonState(false, false, false, false);

        base.EnterState();
    }

    void StartHiLoState_DisplayCompleted() {
        // Picks start at step 0 out of the machine's total pick count.
        StateMachine.TransitionTo(new ChoicesHiLoState(CurValue, 0, (Machine as HiLoBonusMachine).GetTotalPicks()));
    }

    public override void ExitState() {
        (View as HiLoBonusView).OnDisplayCompleted -= StartHiLoState_DisplayCompleted;
        base.ExitState();
    }
}

public class ChoicesHiLoState : BonusState {
    int CurValue = 0;
    int StepCount = 0;
    int TotalSteps = 0;

    public ChoicesHiLoState(int value, int steps, int totalSteps) : base() {
        CurValue = value;
        StepCount = steps;
        TotalSteps = totalSteps;
    }

    public override void EnterState() {
        (View as HiLoBonusView).OnHiLoChoice += ChoicesHiLoState_OnHiLoChoice;
        (View as HiLoBonusView).SetButtonState(CurValue != (int)Rank.Ace, CurValue != (int)Rank.Two, false, false);
        
        base.EnterState();
    }

    void ChoicesHiLoState_OnHiLoChoice(HiLoChoice choice) {
        (View as HiLoBonusView).SetButtonState(false, false, choice == HiLoChoice.Higher, choice == HiLoChoice.Lower);
        StateMachine.TransitionTo(new ResultHiLoState(CurValue, choice, StepCount, TotalSteps));
    }

    public override void ExitState() {
        (View as HiLoBonusView).OnHiLoChoice -= ChoicesHiLoState_OnHiLoChoice;
        base.ExitState();
    }
}

public class ResultHiLoState : BonusState {
    int CurValue = 0;
    int StepCount = 0;
    int TotalSteps = 0;
    HiLoChoice Choice;
    bool Success = false;

    public ResultHiLoState(int value, HiLoChoice choice, int steps, int totalSteps) : base() {
        CurValue = value;
        Choice = choice;
        StepCount = steps;
        TotalSteps = totalSteps;
    }

    public override void EnterState() {
        // The filter depends on position: with TotalSteps 5, StepCount 0 to 2 use Normal,
        // StepCount 3 uses FinalTwo and StepCount 4 uses Final.
        if (StepCount + 1 == TotalSteps) {
            // The out argument replaces CurValue with the newly drawn value.
            Success = (Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.Final, out CurValue);
        } else if (StepCount + 1 == TotalSteps - 1) {
            Success = (Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.FinalTwo, out CurValue);
        } else {
            Success = (Machine as HiLoBonusMachine).GetNextValue(CurValue, Choice, HiLoNextFilter.Normal, out CurValue);
        }

        (View as HiLoBonusView).DisplayValue(CurValue, false, Success);

        (View as HiLoBonusView).OnDisplayCompleted += ResultHiLoState_OnDisplayCompleted;

        base.EnterState();
    }

    void ResultHiLoState_OnDisplayCompleted() {
        if (Success) {
            (View as HiLoBonusView).UpdateRewards(StepCount + 1);
            StateMachine.TransitionTo(new ChoicesHiLoState(CurValue, StepCount + 1, TotalSteps));
        } else {
            // StepCount counts only earlier correct guesses, so a miss after two wins pays the
            // reward for step 2.
            double reward = (Machine as HiLoBonusMachine).GetReward(StepCount, User.BetAmount);
            User.UpdateResource(new Resource() { Name = "Credits", Count = reward });
            
            // Reports 1 under the machine's config name plus "_Hilo_Consecutive_Wins".
            UserManager.Instance.SetQuestResource((Machine as HiLoBonusMachine).Config.Name + "_Hilo_Consecutive_Wins", 1, true);

            (StateMachine as BonusStateMachine).TotalWinnings = reward;
            (View as HiLoBonusView).GameOver(reward);
        }
    }

    public override void ExitState() {
        (View as HiLoBonusView).OnDisplayCompleted -= ResultHiLoState_OnDisplayCompleted;
        base.ExitState();
    }
}

/*
 * Plays deal-or-no-deal as a chain of states on one bonus machine. The start state shows the offer
 * range and pick count and waits for the view's begin event. Each choice state asks the machine
 * for a new offer on entry. Passing enters a fresh choice state with one try fewer, while taking
 * moves to the final state, which credits and reports the accepted amount.
 */
using System.Collections.Generic;
using Engine;

public class StartDealNoDealState : BonusState
{
    public StartDealNoDealState() : base() { }

    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        base.EnterState();

        (View as DealNoDealBonusView).SetOfferInfo((Machine as DealNoDealBonusMachine).MinOffer(User.BetAmount), (Machine as DealNoDealBonusMachine).MaxOffer(User.BetAmount), (Machine as DealNoDealBonusMachine).Config.NumPicks);

        (View as DealNoDealBonusView).OnBegin += StartDealNoDealState_OnBegin;
    }

    private void StartDealNoDealState_OnBegin()
    {
        // The first choice state starts with the configured NumPicks as its remaining tries.
        StateMachine.TransitionTo(new ChoicesDealNoDealState((Machine as DealNoDealBonusMachine).Config.NumPicks));
    }

    public override void ExitState()
    {
        (View as DealNoDealBonusView).OnBegin -= StartDealNoDealState_OnBegin;
        base.ExitState();
    }
}

public class ChoicesDealNoDealState : BonusState
{
    public int RemainingTries = 0;
    public double Amount = 0;

    public ChoicesDealNoDealState(int remaining) : base()
    {
        RemainingTries = remaining;
    }

    private void ChoicesDealNoDealState_OnPassDeal()
    {
        // A new instance is entered, so its EnterState requests the next offer from the machine.
        StateMachine.TransitionTo(new ChoicesDealNoDealState(RemainingTries - 1));
    }

    private void ChoicesDealNoDealState_OnTakeDeal()
    {
        // The accepted offer is the one drawn when this state was entered.
        StateMachine.TransitionTo(new TakeDealNoDealState(Amount));
    }

    public override void EnterState()
    {
        Amount = (Machine as DealNoDealBonusMachine).GetNextOffer(User.BetAmount);

        (View as DealNoDealBonusView).OnTakeDeal += ChoicesDealNoDealState_OnTakeDeal;
        (View as DealNoDealBonusView).OnPassDeal += ChoicesDealNoDealState_OnPassDeal;

        (View as DealNoDealBonusView).SetCurrentOffer(Amount, RemainingTries);

        base.EnterState();
    }

    public override void ExitState()
    {
        base.ExitState();

        (View as DealNoDealBonusView).OnTakeDeal -= ChoicesDealNoDealState_OnTakeDeal;
        (View as DealNoDealBonusView).OnPassDeal -= ChoicesDealNoDealState_OnPassDeal;
    }
}

public class TakeDealNoDealState : BonusState
{
    private double Amount;

    public TakeDealNoDealState(double amount) : base()
    {
        Amount = amount;
    }

    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = Amount;

        // The same one-item list is credited and then drained, so both calls see the same Credits
        // amount.
        var list = new List<Resource>() { new Resource() { Name = "Credits", Count = Amount } };
        User.UpdateResources(list);
        User.DrainWinPoints(list);

        User.GetResource("Bonus").Count = 0;

        (View as DealNoDealBonusView).CompleteBonus(Amount);
        
        // The quest key is the machine's config name followed by "_Bonus_Result".
        UserManager.Instance.SetQuestResource((Machine as DealNoDealBonusMachine).Config.Name + "_Bonus_Result", Amount, false);

        base.EnterState();
    }

    public override void ExitState()
    {
        base.ExitState();
    }
}

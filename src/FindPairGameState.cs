/*
 * Plays the find-pair bonus out in one step on entry. The machine builds the whole outcome from
 * the bet, and the view gets the winning and non-winning entries to animate. The last winning
 * entry is credited at once as the bonus total.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;

public class FindPairGameState : BonusState
{
    public FindPairGameState() : base() { }

    public override void EnterState()
    {
        (StateMachine as BonusStateMachine).TotalWinnings = 0;

        Queue<GraphicAndResource> nonWinning;
        var winnings = (Machine as FindPairBonusMachine).BuildWinnings(User.BetAmount, out nonWinning);

        foreach (var item in winnings.ToList())
        {
            Debug.Log("Fill: " + item.Count);
        }
        foreach (var item in nonWinning.ToList())
        {
            Debug.Log("NonWin: " + item.Count);
        }

        (View as FindPairBonusView).InitWinnings(winnings, nonWinning);
        // LINQ's Last throws on an empty sequence, so BuildWinnings must return at least one
        // entry.
        Resource total = winnings.ToList().Last();
        (StateMachine as BonusStateMachine).TotalWinnings = total.Count;
        User.UpdateResource(total);
        User.DrainWinPoints(new List<Resource> { total });

        User.GetResource("Bonus").Count = 0;
        User.GetResource("EndBonus").Count = 0;

        base.EnterState();
    }

    public override void ExitState()
    {
        base.ExitState();
    }
}

/*
 * Drives normal slot play. Entry hooks the slot view's free-spin, bonus and double events plus the
 * game's lobby and direct-jump events, and allows UI adjustments. Each slot view event unhooks all
 * three view events and starts a screen transition; when that completes, it drops the lobby
 * handler and moves to the matching free-spin, bonus or double state. Lobby navigation clears this
 * slot's buffs, and exit drops the navigation handlers and stops UI adjustments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class PlayingGameState : GameState
{
    /// <summary>
    /// Credits from the last spin, captured when the double starts and passed to DoubleGameState
    /// after the transition.
    /// </summary>
    double winningsForDouble = 0.0;

    public PlayingGameState() : base() { }

    public override void EnterState()
    {
        base.EnterState();

        Debug.Log(CurrentSlot);
        Debug.Log(CurrentSlot.View);

        CurrentSlot.View.OnFreeSpin += CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound += View_OnBonusRound;
        CurrentSlot.View.OnDouble += View_OnDouble;

        Game.OnGotoLobby += Game_OnGotoLobby;
        Game.OnDirectSlotJump += Game_OnDirectSlotJump;

        Game.UI.UIAdjustmentsAllowed = true;
    }

    void View_OnDouble(object sender, EventArgs e)
    {
        // Dropping all three view handlers together means a later view event cannot start a second
        // special mode.
        CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
        CurrentSlot.View.OnDouble -= View_OnDouble;

        // Sums only the Credits resource across every winning of the last spin.
        winningsForDouble = CurrentSlot.LastSpin.AllWinnings().SumResource("Credits");

        (Game.DoubleOrNothing as DoubleOrNothingView).UpdatePrompts(winningsForDouble);
        Game.Transition(TransitionTarget.Double, TransitionType.FadeBlack);
        Game.TransitionMidway += Game_TransitionMidway;
        Game.TransitionComplete += Double_TransitionComplete;
    }

    void View_OnBonusRound(object sender, EventArgs e)
    {
        Debug.Log("Entering Bonus Round");
        
        CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
        CurrentSlot.View.OnDouble -= View_OnDouble;

        // Unlike the double path, the bonus transition shows a touch-to-begin dialog first.
        Game.Transition(TransitionTarget.Bonus, TransitionType.FadeBlack, new TouchToBeginTransitionDialog());
        Game.TransitionMidway += Game_TransitionMidway;
        Game.TransitionComplete += Bonus_TransitionComplete;

        StatsManager.Instance.FTUEBonus();
    }

    void Double_TransitionComplete(object sender, EventArgs e)
    {
        Debug.Log("TRANSITION COMPLETE TO DOUBLE");
        // Unsubscribing from lobby navigation here keeps the next state from being taken over by a
        // stale handler; ExitState drops both navigation handlers.
        Game.OnGotoLobby -= Game_OnGotoLobby;

        Game.TransitionComplete -= Double_TransitionComplete;

        StateMachine.TransitionTo(new DoubleGameState(winningsForDouble));
    }

    /// <summary>
    /// Shared by the double and bonus paths to turn the UI off mid-transition; for a bonus,
    /// BonusGameState turns it back on when it ends.
    /// </summary>
    void Game_TransitionMidway(object sender, EventArgs e)
    {
        Game.TransitionMidway -= Game_TransitionMidway;
        Game.UI.DeactivateUI();
    }

    void Bonus_TransitionComplete(object sender, EventArgs e)
    {
        Debug.Log("TRANSITION COMPLETE TO BONUS");
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.TransitionComplete -= Bonus_TransitionComplete;

        StateMachine.TransitionTo(new BonusGameState());
    }

    void Game_OnGotoLobby(object sender, EventArgs e)
    {
        Engine.User user = UserManager.Instance.User;
        // Each link is checked so leaving for the lobby still proceeds when no user or slot is
        // loaded; buffs are cleared only when all are present.
        if (user != null && user.BuffManager != null && CurrentSlot != null && CurrentSlot.SlotMachine != null)
        {
            user.BuffManager.ClearBuffs(CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);
        }

        Debug.Log("Going");
        
        if (Game != null)
        {
            Game.LoadLobby();
        }
        else
        {
            Debug.LogError("OnGotoLobbyError - Game is null, this shouldn't happen.");
        }
        Debug.Log("Gone");


        // InitLoadingGameState is entered whichever branch ran above.
        StateMachine.TransitionTo(new InitLoadingGameState());
        Debug.Log("Done Transitioning");
    }

    private void CurrentSlot_OnFreeSpin(object sender, FreeSpinEventArgs e)
    {
        Debug.Log("FREE SPIN TIME");
        CurrentSlot.View.OnFreeSpin -= CurrentSlot_OnFreeSpin;
        CurrentSlot.View.OnBonusRound -= View_OnBonusRound;
        CurrentSlot.View.OnDouble -= View_OnDouble;

        // A trade source takes precedence over the slot's configured transition style.
        if (!string.IsNullOrEmpty(e.TradeSource))
        {
            Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhiteFast, new TradeDialog() { TradeSource = e.TradeSource });
        }
        else if (CurrentSlot.SlotMachine.Config.FreespinTransition == "SelectMultiplier") {
            string pickedValue;
            List<string> unpickedValues;
            // The multiplier buff is built before the transition, and its picked and unpicked
            // values feed the pick dialog.
            UserManager.Instance.User.BuffManager.BuildBuffForMultiplierFreespins(CurrentSlot.SlotMachine.Config.Name, out pickedValue, out unpickedValues);
            Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhite, new PickRewardTransitionDialog() {
                PickedValue = pickedValue,
                UnpickedValue = unpickedValues
            });
        }
        else if (CurrentSlot.SlotMachine.Config.FreespinTransition == "Quick") {
            Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhiteFast);
        } else {
            Game.Transition(TransitionTarget.FreeSpinSlot, TransitionType.FlashWhite, new TouchToBeginTransitionDialog());
        }
        Game.TransitionComplete += FreeSpin_TransitionComplete;
        Game.TransitionMidway += FreeSpin_TransitionMidway;

        StatsManager.Instance.FTUEFreeSpin();
    }

    void FreeSpin_TransitionMidway(object sender, EventArgs e)
    {
        Game.TransitionMidway -= FreeSpin_TransitionMidway;
        // The FreeSpin resource count is converted to an int for the display.
        Game.UI.ShowFreeSpinCount(Convert.ToInt32(UserManager.Instance.User.GetResource("FreeSpin").Count));
    }

    void FreeSpin_TransitionComplete(object sender, EventArgs e)
    {
        // OnDirectSlotJump is left for ExitState to drop.
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.TransitionComplete -= FreeSpin_TransitionComplete;

        StateMachine.TransitionTo(new FreeSpinGameState());
    }

    void Game_OnDirectSlotJump(object sender, EventArgs e)
    {
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.OnDirectSlotJump -= Game_OnDirectSlotJump;

        // Buffs are cleared for this slot before the jump, as on the lobby path.
        UserManager.Instance.User.BuffManager.ClearBuffs(CurrentSlot.SlotMachine.Config.Name, CurrentSlot.SlotMachine.Config.BetResource);
        StateMachine.TransitionTo(new LobbyGameState());
    }

    public override void ExitState()
    {
        Game.OnGotoLobby -= Game_OnGotoLobby;
        Game.OnDirectSlotJump -= Game_OnDirectSlotJump;
        // UI adjustments are allowed only while this state is active.
        Game.UI.UIAdjustmentsAllowed = false;
        base.ExitState();
    }
}

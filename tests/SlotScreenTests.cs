// The slot screen through the host's Slot scene: Classic opened from the lobby, driven by its HUD
// buttons and the slot state machine GameLogic joins to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance, so every test opens Classic afresh and Dispose stops it.
/// </summary>
public class SlotScreenTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor, so the machine is already open when the
	/// constructor reads its main slot.
	/// </summary>
	GameLogic game = Game.Open("Classic");
	SlotMachineView main;
	SlotsStateMachine slot;
	/// <summary>
	/// The user is read once, when the test instance is built, and the test then checks that same
	/// object.
	/// </summary>
	User user = UserManager.Instance.User;

	public SlotScreenTests()
	{
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
	}

	public void Dispose()
	{
		Game.Stop();
	}

	[Fact]
	public void SpinOnAKnownStopPaysSavesAndReturnsToIdle()
	{
		// Forces the next stop on reel strip position 0 with "Seven", which the test relies on for
		// a win large enough to be an epic win.
		Game.StopAt(main, 0, "Seven");
		double credits = user.Credits;
		double bet = user.BetAmount;

		// The states seen, each once per stay.
		List<string> states = new List<string>();
		// Records a state name only when it differs from the last one, so a state is listed once
		// per stay. It always returns false and never ends a wait on its own: it runs on each
		// check and the real condition follows the ||.
		Func<bool> seen = () =>
		{
			if (states.LastOrDefault() != slot.CurrentState.GetType().Name)
				states.Add(slot.CurrentState.GetType().Name);
			return false;
		};
		Game.Click("UI/HUD/SpinButton");
		// The counts returned by both waits are summed into quests and checked below.
		int quests = Game.Play(() => seen() || slot.CurrentState is PlayPostSpinAnimationGameState, 10);
		// The win is read in the post-spin animation state, and the credit check that follows
		// shows it has already been paid.
		double won = slot.LastSpin.AllWinnings().SumResource("Credits");
		Assert.True(won > 0);
		Assert.Equal(credits - bet + won, user.Credits);
		quests += Game.Play(() => seen() || slot.CurrentState is IdleGameState, 30);
		Assert.Equal(new[] { "SpinningGameState", "StopSpinningGameState", "PlayPostSpinAnimationGameState", "IdleGameState" }, states);
		// Twelve seconds let the display catch up before the UI totals are compared with the user.
		EngineHost.RunFor(12);
		Assert.Equal(user.Credits, game.UI.Credits);
		Assert.Equal(won, game.UI.Win);
		User saved = null;
		// Reads the saved file back through the callback to show that the spin was saved.
		new LocalFilePersistence().LoadUser(u => saved = u);
		Assert.Equal(user.Credits, saved.Credits);
		Assert.Equal("Epic Win!", game.UI.BigWin.Title.text);
		// The big win completes a quest, whose dialog holds the spin until it is collected.
		Assert.True(quests > 0);

		// A spin pressed while an ordinary win is shown is charged and spins.
		Game.StopAt(main, 0, "Cherry", "Cherry", "Bell");
		Game.Click("UI/HUD/SpinButton");
		// Stops while the ordinary Cherry win is on show, before the machine returns to idle.
		Game.Play(() => slot.CurrentState is PlayPostSpinAnimationGameState, 10);
		credits = user.Credits;
		Spin shown = slot.LastSpin;
		Game.Click("UI/HUD/SpinButton");
		// The press takes effect at once, with no wait for the win display to finish.
		Assert.IsType<SpinningGameState>(slot.CurrentState);
		Assert.NotSame(shown, slot.LastSpin);
		// The charge is worked out from the credits held before the press.
		Assert.Equal(credits - bet + slot.LastSpin.AllWinnings().SumResource("Credits"), user.Credits);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The paylines text, asked for while a big win still counts up, is not overwritten by the count.
	[Fact]
	public void PaylinesShownDuringABigWinsCountUpStayShown()
	{
		Game.StopAt(main, 0, "Seven");
		Game.Click("UI/HUD/SpinButton");
		// Waits until the board's win text appears, then lets one second of the count-up run.
		Game.Play(() => game.UI.BoardWinDisplay.gameObject.activeSelf, 30);
		EngineHost.RunFor(1);
		game.ShowAllPaylines();
		// Half a second of further count-up would overwrite the text if ShowAllPaylines had not
		// stuck.
		EngineHost.RunFor(0.5f);
		Assert.Equal("Paylines", game.UI.BoardWinDisplay.text);
	}

	[Fact]
	public void SpinWhileSpinningStopsEveryReelAtOnce()
	{
		Game.Click("UI/HUD/SpinButton");
		// 0.3 seconds in, the reels are still spinning, so the second press below counts as a
		// stop.
		EngineHost.RunFor(0.3f);
		Assert.IsType<SpinningGameState>(slot.CurrentState);

		float pressed = Time.time;
		Game.Click("UI/HUD/SpinButton");
		Assert.IsType<StopSpinningGameState>(slot.CurrentState);
		Game.Play(() => !(slot.CurrentState is StopSpinningGameState), 5);
		// Measured from the second press, so every reel must stop in under a second.
		Assert.True(Time.time - pressed < 1f, "stopped after " + (Time.time - pressed));
	}

	[Fact]
	public void TouchingAReelStopsThatReelFirst()
	{
		List<int> stopped = new List<int>();
		// Subscribed before the spin so that every reel's stop is recorded in order.
		main.OnSpinComplete += (sender, e) => stopped.Add(e.ReelIndex);
		Game.Click("UI/HUD/SpinButton");
		EngineHost.RunFor(0.3f);

		// SendMessage invokes the reel's OnMouseDown as a touch would; DontRequireReceiver keeps a
		// missing handler from raising an error.
		main.Reels[4].SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		Assert.IsType<StopSpinningGameState>(slot.CurrentState);
		Game.Play(() => stopped.Count == 5, 5);
		// Reel 0 stops at once anyway; the others follow one by one.
		Assert.Equal(new[] { 0, 4, 1, 2, 3 }, stopped);
	}

	[Fact]
	public void BetStepsFollowTheLevelsBets()
	{
		List<double> bets = main.Machine.GetBetsForLevel(user.Level.LevelNum).Select(b => b.BetAmount).ToList();
		// The current bet must not be the level's lowest, or bets[index - 1] throws.
		int index = bets.IndexOf(user.BetAmount);

		Game.Click("UI/HUD/BetSubtractButton");
		Assert.Equal(bets[index - 1], user.BetAmount);
		Assert.Equal(bets[index - 1], game.Bet);
		Game.Click("UI/HUD/BetAddButton");
		Assert.Equal(bets[index], user.BetAmount);

		// Quitting ends the scene, and the game saves the bet changed since the last save.
		Game.Click("UI/HUD/BetSubtractButton");
		// Quitting with the lower bet unsaved shows that the quit itself writes it.
		EngineHost.ApplicationQuit();
		User saved = null;
		new LocalFilePersistence().LoadUser(u => saved = u);
		Assert.Equal(bets[index - 1], saved.BetAmount);
	}

	[Fact]
	public void FreeSpinsEndWithCannotAffordSpinAndTheirTotalJoinsTheLastSpin()
	{
		SlotMachineView free = (SlotMachineView)game.FreeSpinSlot;
		// Three Freespin symbols trigger the free-spin round; the free-spin slot's Cherry stop is
		// what lets its total end up positive.
		Game.StopAt(main, 0, "Freespin", "Freespin", "Freespin", "Bar");
		Game.StopAt(free, 0, "Cherry");
		// -1 marks a total not yet captured; the wait below ends once the handler has stored one,
		// even 0.
		double total = -1;
		// Reads the auto-spin total at the moment the free-spin slot can no longer pay for a spin.
		free.OnCannotAffordSpin += (sender, e) => total = ((AutoSpinSlotsStateMachine)free.GetStateMachine()).TotalWinnings;

		Game.Click("UI/HUD/SpinButton");
		Game.Play(() => game.UI.TransitionDialog.activeSelf, 15);
		Game.Click("UI/TransitionDialog/ConfirmButton");
		// Up to 120 seconds for the whole round to play itself out.
		Game.Play(() => total >= 0, 120);
		Assert.Equal(0, user.GetResource("FreeSpin").Count);
		Assert.True(total > 0);
		Assert.True(game.UI.FreeSpinSummaryDialog.activeSelf);

		Game.Play(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		// Back on the main slot, the round's total appears as the single bonus winning of the main
		// slot's last spin.
		Assert.Equal(total, slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RewardLinkRedeemsTheRewardFile()
	{
		double credits = user.Credits;

		// A link using the platform's scheme with the path reward/welcome redeems the welcome
		// reward.
		FB.OpenByLink(PlatformConstants.LINK_SCHEME + "://reward/welcome");
		// Eleven seconds let the reward load and the credit display catch up before the checks.
		EngineHost.RunFor(11);

		Assert.Equal(credits + 5000, user.Credits);
		Assert.Equal(user.Credits, game.UI.Credits);
		Assert.True(game.UI.UserModNotif.gameObject.activeSelf);
		// The notification shows the reward's own message.
		Assert.Equal("Welcome back! Here are 5,000 free credits.", game.UI.UserModNotif.Text.text);
	}

	// Heart (the suit) until a loss or the session's fifth bet; a loss takes back only the spin's win.
	[Fact]
	public void DoubleOrNothingHeartRoundsEndOnALossThatTakesBackOnlyTheSpinsWin()
	{
		// Starts double-or-nothing from a known winning spin, with the machine back in idle.
		Game.StopAt(main, 0, "Seven");
		Game.Click("UI/HUD/SpinButton");
		Game.Play(() => slot.CurrentState is IdleGameState, 30);
		double won = slot.LastSpin.AllWinnings().SumResource("Credits");
		double credits = user.Credits;
		int drawn = user.DoubleOrNothingData.History.Count;
		DoubleOrNothingView view = (DoubleOrNothingView)game.DoubleOrNothing;

		Game.Click("UI/DoubleOrNothingButton");
		Game.Play(() => game.CurrentScreen == view, 10);
		int rounds = 0;
		// Stops after five rounds or as soon as a loss takes the view off screen.
		for (; game.CurrentScreen == view && rounds < 5; rounds++)
		{
			Game.Play(() => view.StateMachine.CurrentState is DoubleOrNothingChoiceState, 5);
			view.HeartButton.SimulateClick();
			// Waits until the result state ends or the screen has left the view.
			Game.Play(() => !(view.StateMachine.CurrentState is DoubleOrNothingResultState) || game.CurrentScreen != view, 10);
		}
		Game.Play(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 20);

		// One card joins the history for each round played.
		Assert.Equal(drawn + rounds, user.DoubleOrNothingData.History.Count);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		double result = slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount;
		// When the last card is Heart, every round was won and the win grows fourfold per round:
		// 100 won over 5 rounds gives 100·1024 − 100 = 102300. Otherwise the loss gives −won,
		// however many rounds came first.
		Assert.Equal(user.DoubleOrNothingData.History.Last() == DoubleOrNothingCard.Heart ? won * Math.Pow(4, rounds) - won : -won, result);
		Assert.Equal(credits + result, user.Credits);
		// The playing state left for the double took its direct-jump handler with it.
		Assert.Single(((Delegate)typeof(GameLogic).GetField("OnDirectSlotJump", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game)).GetInvocationList());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HoldingSpinAutoSpinsUntilABetChange()
	{
		// Holding the button for 1.1 seconds before release starts auto-spin instead of a single
		// spin.
		tk2dUIItem spin = EngineHost.Find("UI/HUD/SpinButton").GetComponent<tk2dUIItem>();
		spin.SimulateDown();
		EngineHost.RunFor(1.1f);
		spin.SimulateUp();
		Assert.True(game.Autospinning);

		int spins = user.Stats.SpinCount;
		// Two more recorded spins show that auto-spin keeps going.
		Game.Play(() => user.Stats.SpinCount == spins + 2, 30);
		Assert.Equal(spins + 2, user.Stats.SpinCount);

		Game.Click("UI/HUD/BetSubtractButton");
		Assert.False(game.Autospinning);
		// A spin already under way still finishes; the check then shows that no new spin starts in
		// five seconds.
		Game.Play(() => slot.CurrentState is IdleGameState, 30);
		spins = user.Stats.SpinCount;
		EngineHost.RunFor(5);
		Assert.Equal(spins, user.Stats.SpinCount);
	}
}

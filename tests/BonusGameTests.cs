// Bonus games through the host's scenes: a spin on each machine starts its bonus (or, on Classic,
// double-or-nothing), played through the view's buttons, and play returns to the main slot with
// the result on that spin.
using System;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class BonusGameTests : IDisposable
{
	GameLogic game;
	SlotMachineView main;
	SlotsStateMachine slot;
	User user;

	public void Dispose()
	{
		Game.Stop();
	}

	void Open(string machine, int level = 1)
	{
		game = Game.Open(machine, level);
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
		user = UserManager.Instance.User;
	}

	// The bonus total is the one shown and is credited on top of the credits before it; back on
	// the main slot, idle, it is that spin's bonus winning.
	void AssertPaidAndBackOnTheSpin(double credits, double shown)
	{
		double total = ((BonusStateMachine)game.Bonus.StateMachine).TotalWinnings;
		Assert.True(total > 0);
		Assert.Equal(shown, total);
		Assert.Equal(credits + total, user.Credits);
		Game.Play(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(total, slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A credit amount as a text shows it (a ladder step marked "> ").
	static double ShownAmount(tk2dTextMesh text)
	{
		return double.Parse(text.text.TrimStart('>', ' ').Replace(",", ""));
	}

	// A second pick of the same item counts once; the three picked items show the total.
	[Fact]
	public void PickBonusFromASpinReturnsToTheMainSlotWithItsTotalOnThatSpin()
	{
		Open("Classic");
		PickRandomBonusView bonus = (PickRandomBonusView)game.Bonus;
		double credits = Game.StartBonus(game);
		Game.Play(() => bonus.PromptText.text == "Pick 3!", 10);

		foreach (int item in new[] { 1, 1, 5, 9 })
		{
			bonus.Items[item].SimulateClick();
			EngineHost.RunFor(0.5f);
		}
		AssertPaidAndBackOnTheSpin(credits, new[] { 1, 5, 9 }.Sum(i => ShownAmount(bonus.ItemTexts[i])));
		EngineHost.RunFor(10);
		Assert.Equal(slot.LastSpin.AllWinnings().SumResource("Credits"), game.UI.Win);
	}

	[Fact]
	public void DealNoDealBonusPaysTheOfferTakenAfterAPass()
	{
		Open("Offer");
		DealNoDealBonusView bonus = (DealNoDealBonusView)game.Bonus;
		double credits = Game.StartBonus(game);
		EngineHost.RunFor(9);
		bonus.RetryButton.SimulateClick();
		EngineHost.RunFor(7);
		bonus.TakeButton.SimulateClick();
		AssertPaidAndBackOnTheSpin(credits, ShownAmount(bonus.OfferText));
	}

	[Fact]
	public void FindPairBonusPaysThePairFound()
	{
		Open("Pairs", 2);
		FindPairBonusView bonus = (FindPairBonusView)game.Bonus;
		double credits = Game.StartBonus(game);
		for (int item = 0; bonus.WinningText.text == ""; item++)
		{
			bonus.Items[item].SimulateClick();
			EngineHost.RunFor(0.6f);
		}
		AssertPaidAndBackOnTheSpin(credits, ShownAmount(bonus.WinningText));
	}

	// Each right guess moves the ladder's mark up a step; the wrong one pays the step marked.
	[Fact]
	public void HiLoBonusPaysTheStepReachedOnTheWrongGuess()
	{
		Open("HiLo", 3);
		HiLoBonusView bonus = (HiLoBonusView)game.Bonus;
		double credits = Game.StartBonus(game);
		int right = 0;
		for (bool over = false; !over; )
		{
			EngineHost.RunFor(1.1f);
			int card = (int)Enum.Parse<Rank>(bonus.CardText.text);
			bool higher = card < (int)Rank.Eight;
			(higher ? bonus.HigherButton : bonus.LowerButton).SimulateClick();
			int next = (int)Enum.Parse<Rank>(bonus.CardText.text);
			over = higher ? next <= card : next >= card;
			if (!over)
				right++;
		}
		EngineHost.RunFor(1.1f);
		AssertPaidAndBackOnTheSpin(credits, ShownAmount(bonus.RewardTexts[right]));
	}

	[Fact]
	public void WheelBonusOfTheDownloadedMachinePaysEveryTurn()
	{
		Open("Wheel");
		WheelBonusView bonus = (WheelBonusView)game.Bonus;
		double credits = Game.StartBonus(game);
		while (bonus.PromptText.text.StartsWith("Spins"))
		{
			bonus.SpinButton.SimulateClick();
			EngineHost.RunFor(3);
		}
		AssertPaidAndBackOnTheSpin(credits, ShownAmount(bonus.WinningText));
	}

	// Each ball's reward is credited as it lands.
	[Fact]
	public void PachinkoBonusCreditsEachBallAsItLands()
	{
		Open("Pachinko", 5);
		PachinkoBonusView bonus = (PachinkoBonusView)game.Bonus;
		double credits = Game.StartBonus(game);
		while (bonus.BallsText.text != "Balls: 0")
		{
			bonus.DropButton.SimulateClick();
			EngineHost.RunFor(1.1f);
			Assert.Equal(credits + ShownAmount(bonus.WinningText), user.Credits);
		}
		AssertPaidAndBackOnTheSpin(credits, ShownAmount(bonus.WinningText));
	}

	[Fact]
	public void DoubleOrNothingPressedWhileTheWinIsShownOpensAndItsTakeJoinsTheSpin()
	{
		Open("Classic");
		DoubleOrNothingView view = (DoubleOrNothingView)game.DoubleOrNothing;
		Game.StopAt(main, 0, "Cherry", "Cherry", "Bell");
		Game.Click("UI/HUD/SpinButton");
		Game.Play(() => slot.CurrentState is PlayPostSpinAnimationGameState, 10);
		double won = slot.LastSpin.AllWinnings().SumResource("Credits");
		double credits = user.Credits;

		Game.Click("UI/DoubleOrNothingButton");
		Game.Play(() => view.StateMachine.CurrentState is DoubleOrNothingChoiceState, 10);
		view.RedButton.SimulateClick();
		Game.Play(() => !(view.StateMachine.CurrentState is DoubleOrNothingResultState) || game.CurrentScreen != view, 10);
		bool red = user.DoubleOrNothingData.History.Last() is DoubleOrNothingCard.Heart or DoubleOrNothingCard.Diamond;
		if (red)
			view.TakeWinningButton.SimulateClick();
		Game.Play(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);

		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(red ? won : -won, slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount);
		Assert.Equal(credits + (red ? won : -won), user.Credits);
		Assert.Empty(EngineHost.Exceptions);
	}
}

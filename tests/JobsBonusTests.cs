// Bonus jobs through the host's scenes: a spin on Classic starts the bonus or double-or-nothing,
// and play returns to the main slot with the result on that spin.
using System;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class JobsBonusTests : IDisposable
{
	GameLogic game = Game.Open("Classic");
	SlotMachineView main;
	SlotsStateMachine slot;
	User user = UserManager.Instance.User;

	public JobsBonusTests()
	{
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
	}

	public void Dispose()
	{
		Game.Stop();
	}

	[Fact]
	public void PickBonusFromASpinReturnsToTheMainSlotWithItsTotalOnThatSpin()
	{
		PickRandomBonusView bonus = (PickRandomBonusView)game.Bonus;
		Game.StopAt(main, 0, "BonusRound", "BonusRound", "BonusRound", "Bar");
		Game.Click("UI/HUD/SpinButton");
		Game.Play(() => game.UI.TransitionDialog.activeSelf, 15);
		double credits = user.Credits;
		Game.Click("UI/TransitionDialog/ConfirmButton");
		Game.Play(() => game.CurrentScreen == bonus && bonus.PromptText.text == "Pick 3!", 10);

		foreach (int item in new[] { 1, 5, 9 })
		{
			bonus.Items[item].SimulateClick();
			EngineHost.RunFor(0.5f);
		}
		double total = ((BonusStateMachine)bonus.StateMachine).TotalWinnings;
		Assert.True(total > 0);
		Assert.Equal(credits + total, user.Credits);

		Game.Play(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(total, slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount);
		EngineHost.RunFor(10);
		Assert.Equal(slot.LastSpin.AllWinnings().SumResource("Credits"), game.UI.Win);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DoubleOrNothingPressedWhileTheWinIsShownOpensAndItsTakeJoinsTheSpin()
	{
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

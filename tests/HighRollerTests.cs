// High roller and Pairs' sticky free spins through the host's scenes: the unlock at the credit
// threshold, the trials completing on a spin, and sticky symbols held over free spins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

public class HighRollerTests : IDisposable
{
	GameLogic game = Game.Open("Classic");
	User user = UserManager.Instance.User;
	SlotsStateMachine slot;

	public void Dispose()
	{
		Game.Stop();
	}

	// Past the loading screen and help of the machine jumped to.
	void Enter()
	{
		game = Game.Enter();
		slot = (SlotsStateMachine)game.MainSlot.GetStateMachine();
	}

	// The unlock shows when a spin leaves the player at the threshold; its action jumps there, where
	// the achievements dialog lists the trials. Four trials and both tiers complete on one spin:
	// each pays once and shows its popup in turn.
	[Fact]
	public void CreditsAtTheThresholdUnlockHighRollerWhoseTrialsAreListedAndEachShowAndPay()
	{
		HighRollerConfig config = user.LastBundleConfig.HighRollerConfigs.Single();
		user.Credits = config.CreditAmount + user.BetAmount;
		Game.Click("UI/HUD/SpinButton");
		Game.Play(() => Game.Shown("UI/GenericTextDialog"), 15);
		Assert.Equal(1, user.GetResource(config.GetUnlockKey()).Count);
		Game.Click("UI/GenericTextDialog/ActionButton");
		EngineHost.RunFor(5);
		// A high-roller load opens with its achievements dialog; its Rules shows help, whose Play returns there.
		Game.Click("Loading/Content/ContinueButton");
		Assert.False(Game.Shown("UI/HelpDialog"));
		Game.Click("AchievementsDialog(Clone)/RulesButton");
		Assert.False(Game.Shown("AchievementsDialog(Clone)"));
		Game.Click("UI/HelpDialog/PlayButton");
		Assert.True(Game.Shown("AchievementsDialog(Clone)"));
		Game.Click("AchievementsDialog(Clone)/PlayButton");
		Assert.False(Game.Shown("AchievementsDialog(Clone)"));
		game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
		slot = (SlotsStateMachine)game.MainSlot.GetStateMachine();
		Assert.Equal(config.Id, game.CurrentSlotMachine.Config.Name);

		// The achievements dialog lists the trials by tier; a locked one says so, an open one shows its info.
		Game.Click("UI/HUD/AchievementUI/AchievementButton");
		AchievementDialog dialog = game.AchievementDialog;
		Assert.Equal("1. Bronze Kindling - open\n2. Bronze Rain - open\n3. Silver Blaze - locked\n4. Silver Flood - locked\n", dialog.ListText.text);
		dialog.EntryButtons[2].SimulateClick();
		Assert.True(dialog.LockedDialog.activeSelf);
		dialog.EntryButtons[0].SimulateClick();
		Assert.False(dialog.LockedDialog.activeSelf);
		Assert.Equal("Kindling", game.AchievementInfoDialog.Bar.Title.text);
		Game.Click("AchievementInfoDialog(Clone)/CloseButton");
		Assert.False(Game.Shown("AchievementInfoDialog(Clone)"));
		dialog.PlayButton.SimulateClick();

		user.GetResource("Fire").Count = 10;
		user.GetResource("Water").Count = 10;
		double credits = user.Credits - user.BetAmount;
		Game.Click("UI/HUD/SpinButton");
		List<string> shown = new List<string>();
		for (int i = 0; i < 10 && !(slot.CurrentState is IdleGameState); i++)
		{
			Game.Play(() => Game.Shown("AchievementInfoDialog(Clone)") || Game.Shown("UI/GenericTextDialog") || slot.CurrentState is IdleGameState, 15);
			if (Game.Shown("AchievementInfoDialog(Clone)"))
			{
				shown.Add(game.AchievementInfoDialog.Bar.Title.text);
				Game.Click("AchievementInfoDialog(Clone)/CloseButton");
			}
			else if (Game.Shown("UI/GenericTextDialog"))
			{
				shown.Add(EngineHost.Find("UI/GenericTextDialog/BodyText").GetComponent<tk2dTextMesh>().text.Split(' ')[0]);
				Game.Click("UI/GenericTextDialog/CloseButton");
			}
		}
		Assert.Equal(new[] { "Kindling", "Rain", "Blaze", "Flood", "Bronze", "Silver" }, shown);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(credits + slot.LastSpin.AllWinnings().SumResource("Credits") + 2000 + 2000 + 10000 + 10000 + 10000 + 50000, user.Credits);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Pairs' free spins, reached from the lobby at level 2: the picked multiplier shows before they
	// start, the wild of the first free spin stays in its cell on the next spins, line wins pay
	// times the picked multiplier, and both go when the free spins end.
	[Fact]
	public void PairsFreeSpinsShowTheirPickThenWildsStickAndWinsMultiplyUntilTheFreeSpinsEnd()
	{
		user.Exp = GameConfig.Instance.Levels[1].RequiredExp;
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(5);
		Game.Load("Pairs");
		Enter();
		SlotMachineView free = (SlotMachineView)game.FreeSpinSlot;
		SlotsStateMachine freeSlot = (SlotsStateMachine)free.GetStateMachine();
		Game.StopAt((SlotMachineView)game.MainSlot, 0, "Freespin", "Freespin", "Freespin", "Seven");
		Game.StopAt(free, 0, "Cherry", "Cherry", "Wild", "Cherry");
		Game.Click("UI/HUD/SpinButton");
		tk2dTextMesh pick = game.Background.TransitionText;
		Game.Play(() => !string.IsNullOrEmpty(pick.text), 15);
		Assert.StartsWith("x" + user.BuffManager.ActiveBuffs.OfType<MultiplierBuff>().Single().Multiplier + "!", pick.text);
		Game.Play(() => freeSlot.LastSpin != null, 30);
		Assert.False(pick.gameObject.activeSelf);
		Game.StopAt(free, 2, "Bell", "Cherry");
		Spin first = freeSlot.LastSpin;
		Game.Play(() => freeSlot.LastSpin != first && freeSlot.CurrentState is PlayPostSpinAnimationGameState, 30);

		// Reel 2 stopped on a Bell, yet the top line still pays five in a row through the wild.
		Assert.Equal("Bell", free.Config.Layout[2][freeSlot.LastSpin.Result.FinalPositions[2]].Symbol.Name);
		WinningLine top = freeSlot.LastSpin.Result.Winnings.OfType<WinningLine>().Single(l => l.Symbols.All(s => s.y == 0));
		Assert.Equal(5, top.Payout.Count);
		double multiplier = user.BuffManager.ActiveBuffs.OfType<MultiplierBuff>().Single().Multiplier;
		Assert.Equal(multiplier, top.Multiplier);
		Assert.Equal(freeSlot.LastSpin.Result.Winnings.OfType<WinningLine>().Sum(l => l.Payout.Amount * freeSlot.LastSpin.BetAmount / l.Payout.LineCount * multiplier), freeSlot.LastSpin.AllWinnings().SumResource("Credits"));
		FieldInfo overlays = typeof(ReelView).GetField("stickySymbolViews", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Single((System.Collections.IList)overlays.GetValue(free.Reels[2]));

		Game.Play(() => game.CurrentScreen == game.MainSlot && slot.CurrentState is IdleGameState, 120);
		Assert.Empty(user.BuffManager.GetValidActiveBuffs("Pairs", "FreeSpin"));
		Assert.Empty((System.Collections.IList)overlays.GetValue(free.Reels[2]));
		Assert.Empty(EngineHost.Exceptions);
	}
}

// High roller and Pairs' sticky free spins through the host's scenes: the unlock at the credit
// threshold, the trials completing on a spin, and sticky symbols held over free spins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

public class JobsHighRollerTests : IDisposable
{
	static readonly string defaultData = EngineHost.PersistentDataPath;
	string data = Path.Combine(Path.GetTempPath(), "hrtests-" + Guid.NewGuid().ToString("N"));
	GameLogic game;
	SlotsStateMachine slot;
	User user;

	public void Dispose()
	{
		DropSingletons();
		EngineHost.PersistentDataPath = defaultData;
		EngineHost.Output -= Quiet;
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	static void Quiet(string line)
	{
	}

	// Singletons outside the engine outlive EngineHost.Reset with the handlers of a dropped scene.
	static void DropSingletons()
	{
		typeof(AssetBundleManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(UserManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	void Open(string machine)
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		EngineHost.Output -= Quiet;
		EngineHost.Output += Quiet;
		DropSingletons();
		Scenes.RegisterAll();
		Application.LoadLevel("PreLobby");
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)) != null, 20);
		EngineHost.RunFor(0.5f);
		UnityEngine.Object.FindObjectsOfType<MapCard>().First(c => c.MachineName == machine).PlayButton.SimulateClick();
		EngineHost.RunFor(5);
		Enter();
	}

	void Enter()
	{
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
		game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
		slot = (SlotsStateMachine)game.MainSlot.GetStateMachine();
		user = UserManager.Instance.User;
	}

	// A step first: a dialog shown this frame starts (and wires its buttons) in the next.
	static void Click(string path)
	{
		EngineHost.Step();
		EngineHost.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Step();
	}

	// Steps until done, collecting any completed quest as a player would (its dialog holds spins).
	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float end = Time.time + seconds; !done() && Time.time < end; )
		{
			EngineHost.Step();
			GameLogic game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
			if (game != null && game.UI.QuestCompleteDialog.CollectButton.gameObject.activeInHierarchy)
				game.UI.QuestCompleteDialog.CollectButton.SimulateClick();
		}
	}

	static bool Shown(string path)
	{
		return EngineHost.Find(path).activeInHierarchy;
	}

	// Each reel from the first stops with the given symbol (the last one for the remaining reels)
	// in its top row.
	static void StopAt(SlotMachineView view, int first, params string[] symbols)
	{
		for (int x = first; x < view.Config.ReelCount; x++)
		{
			int stop = view.Config.Layout[x].FindIndex(s => s.Symbol.Name == symbols[Math.Min(x - first, symbols.Length - 1)]);
			for (int i = 0; i < view.Config.Weights[x].Count; i++)
				view.Config.Weights[x][i] = i == stop ? 1 : 0;
		}
	}

	// The unlock shows when a spin leaves the player at the threshold; its action jumps there, where
	// the achievements dialog lists the trials. Four trials and both tiers complete on one spin:
	// each pays once and shows its popup in turn.
	[Fact]
	public void CreditsAtTheThresholdUnlockHighRollerWhoseTrialsAreListedAndEachShowAndPay()
	{
		Open("Classic");
		HighRollerConfig config = user.LastBundleConfig.HighRollerConfigs.Single();
		user.Credits = config.CreditAmount + user.BetAmount;
		Click("UI/HUD/SpinButton");
		RunUntil(() => Shown("UI/GenericTextDialog"), 15);
		Assert.Equal(1, user.GetResource(config.GetUnlockKey()).Count);
		Click("UI/GenericTextDialog/ActionButton");
		EngineHost.RunFor(5);
		Enter();
		Assert.Equal(config.Id, game.CurrentSlotMachine.Config.Name);

		// The achievements dialog lists the trials by tier; a locked one says so, an open one shows its info.
		Click("UI/HUD/AchievementUI/AchievementButton");
		AchievementDialog dialog = game.AchievementDialog;
		Assert.Equal("1. Bronze Kindling - open\n2. Bronze Rain - open\n3. Silver Blaze - locked\n4. Silver Flood - locked\n", dialog.ListText.text);
		dialog.EntryButtons[2].SimulateClick();
		Assert.True(dialog.LockedDialog.activeSelf);
		dialog.EntryButtons[0].SimulateClick();
		Assert.False(dialog.LockedDialog.activeSelf);
		Assert.Equal("Kindling", game.AchievementInfoDialog.Bar.Title.text);
		Click("AchievementInfoDialog(Clone)/CloseButton");
		Assert.False(Shown("AchievementInfoDialog(Clone)"));
		dialog.PlayButton.SimulateClick();

		user.GetResource("Fire").Count = 10;
		user.GetResource("Water").Count = 10;
		double credits = user.Credits - user.BetAmount;
		Click("UI/HUD/SpinButton");
		List<string> shown = new List<string>();
		for (int i = 0; i < 10 && !(slot.CurrentState is IdleGameState); i++)
		{
			RunUntil(() => Shown("AchievementInfoDialog(Clone)") || Shown("UI/GenericTextDialog") || slot.CurrentState is IdleGameState, 15);
			if (Shown("AchievementInfoDialog(Clone)"))
			{
				shown.Add(game.AchievementInfoDialog.Bar.Title.text);
				Click("AchievementInfoDialog(Clone)/CloseButton");
			}
			else if (Shown("UI/GenericTextDialog"))
			{
				shown.Add(EngineHost.Find("UI/GenericTextDialog/BodyText").GetComponent<tk2dTextMesh>().text.Split(' ')[0]);
				Click("UI/GenericTextDialog/CloseButton");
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
		Open("Classic");
		user.Exp = GameConfig.Instance.Levels[1].RequiredExp;
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(5);
		UnityEngine.Object.FindObjectsOfType<MapCard>().First(c => c.MachineName == "Pairs").PlayButton.SimulateClick();
		EngineHost.RunFor(5);
		Enter();
		SlotMachineView free = (SlotMachineView)game.FreeSpinSlot;
		SlotsStateMachine freeSlot = (SlotsStateMachine)free.GetStateMachine();
		StopAt((SlotMachineView)game.MainSlot, 0, "Freespin", "Freespin", "Freespin", "Seven");
		StopAt(free, 0, "Cherry", "Cherry", "Wild", "Cherry");
		Click("UI/HUD/SpinButton");
		tk2dTextMesh pick = game.Background.TransitionText;
		RunUntil(() => !string.IsNullOrEmpty(pick.text), 15);
		Assert.StartsWith("x" + user.BuffManager.ActiveBuffs.OfType<MultiplierBuff>().Single().Multiplier + "!", pick.text);
		RunUntil(() => freeSlot.LastSpin != null, 30);
		Assert.False(pick.gameObject.activeSelf);
		StopAt(free, 2, "Bell", "Cherry");
		Spin first = freeSlot.LastSpin;
		RunUntil(() => freeSlot.LastSpin != first && freeSlot.CurrentState is PlayPostSpinAnimationGameState, 30);

		// Reel 2 stopped on a Bell, yet the top line still pays five in a row through the wild.
		Assert.Equal("Bell", free.Config.Layout[2][freeSlot.LastSpin.Result.FinalPositions[2]].Symbol.Name);
		WinningLine top = freeSlot.LastSpin.Result.Winnings.OfType<WinningLine>().Single(l => l.Symbols.All(s => s.y == 0));
		Assert.Equal(5, top.Payout.Count);
		double multiplier = user.BuffManager.ActiveBuffs.OfType<MultiplierBuff>().Single().Multiplier;
		Assert.Equal(multiplier, top.Multiplier);
		FieldInfo overlays = typeof(ReelView).GetField("stickySymbolViews", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Single((System.Collections.IList)overlays.GetValue(free.Reels[2]));

		RunUntil(() => game.CurrentScreen == game.MainSlot && slot.CurrentState is IdleGameState, 120);
		Assert.Empty(user.BuffManager.GetValidActiveBuffs("Pairs", "FreeSpin"));
		Assert.Empty((System.Collections.IList)overlays.GetValue(free.Reels[2]));
		Assert.Empty(EngineHost.Exceptions);
	}
}

// The slot screen through the host's Slot scene: Classic opened from the lobby, driven by its HUD
// buttons and the slot state machine GameLogic joins to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

public class SlotScreenTests : IDisposable
{
	static readonly string defaultData = EngineHost.PersistentDataPath;
	string data = Path.Combine(Path.GetTempPath(), "screentests-" + Guid.NewGuid().ToString("N"));
	GameLogic game;
	int questsCollected;
	SlotMachineView main;
	SlotsStateMachine slot;
	User user;

	void OpenClassic()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		EngineHost.Output -= Quiet;
		EngineHost.Output += Quiet;
		DropSingletons();
		Scenes.RegisterAll();
		Application.LoadLevel("PreLobby");
		for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)) == null; i++)
			EngineHost.Step();
		EngineHost.RunFor(0.5f);
		UnityEngine.Object.FindObjectsOfType<MapCard>().First(c => c.MachineName == "Classic").PlayButton.SimulateClick();
		EngineHost.RunFor(5);
		EnterMachine();
	}

	// Past the loading screen and the help of the machine loading behind it.
	void EnterMachine()
	{
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
		game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
		user = UserManager.Instance.User;
	}

	// Singletons outside the engine outlive EngineHost.Reset, and with them the handlers of a
	// scene it dropped (Reset runs no OnDestroy).
	static void DropSingletons()
	{
		typeof(AssetBundleManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(UserManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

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

	static void Click(string path)
	{
		EngineHost.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Step();
	}

	// Every reel of the view stops with the given symbol (the last one for the remaining reels) in
	// its top row.
	static void StopAt(SlotMachineView view, params string[] symbols)
	{
		for (int x = 0; x < view.Config.ReelCount; x++)
		{
			int stop = view.Config.Layout[x].FindIndex(s => s.Symbol.Name == symbols[Math.Min(x, symbols.Length - 1)]);
			List<double> weights = view.Config.Weights[x];
			for (int i = 0; i < weights.Count; i++)
				weights[i] = i == stop ? 1 : 0;
		}
	}

	// Steps until the condition holds (at most the given game time), collecting the reward of any
	// quest completed on the way as a player would; the state names seen, each once per stay.
	List<string> RunUntil(Func<bool> done, float seconds)
	{
		List<string> states = new List<string> { slot.CurrentState.GetType().Name };
		for (float end = Time.time + seconds; !done() && Time.time < end; )
		{
			EngineHost.Step();
			if (game.UI.QuestCompleteDialog.CollectButton.gameObject.activeInHierarchy)
			{
				game.UI.QuestCompleteDialog.CollectButton.SimulateClick();
				questsCollected++;
			}
			if (states.Last() != slot.CurrentState.GetType().Name)
				states.Add(slot.CurrentState.GetType().Name);
		}
		return states;
	}

	[Fact]
	public void SpinOnAKnownStopPaysSavesAndReturnsToIdle()
	{
		OpenClassic();
		StopAt(main, "Seven");
		double credits = user.Credits;
		double bet = user.BetAmount;

		Click("UI/HUD/SpinButton");
		List<string> states = RunUntil(() => slot.CurrentState is PlayPostSpinAnimationGameState, 10);
		double won = slot.LastSpin.AllWinnings().SumResource("Credits");
		Assert.True(won > 0);
		Assert.Equal(credits - bet + won, user.Credits);
		states.AddRange(RunUntil(() => slot.CurrentState is IdleGameState, 30).Skip(1));
		Assert.Equal(new[] { "SpinningGameState", "StopSpinningGameState", "PlayPostSpinAnimationGameState", "IdleGameState" }, states);
		EngineHost.RunFor(12);
		Assert.Equal(user.Credits, game.UI.Credits);
		Assert.Equal(won, game.UI.Win);
		User saved = null;
		new LocalFilePersistence().LoadUser(u => saved = u);
		Assert.Equal(user.Credits, saved.Credits);
		Assert.Equal("Epic Win!", game.UI.BigWin.Title.text);
		// The big win completes a quest, whose dialog holds the spin until it is collected.
		Assert.True(questsCollected > 0);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpinWhileSpinningStopsEveryReelAtOnce()
	{
		OpenClassic();
		Click("UI/HUD/SpinButton");
		EngineHost.RunFor(0.3f);
		Assert.IsType<SpinningGameState>(slot.CurrentState);

		float pressed = Time.time;
		Click("UI/HUD/SpinButton");
		Assert.IsType<StopSpinningGameState>(slot.CurrentState);
		RunUntil(() => !(slot.CurrentState is StopSpinningGameState), 5);
		Assert.True(Time.time - pressed < 1f, "stopped after " + (Time.time - pressed));
	}

	[Fact]
	public void TouchingAReelStopsThatReelFirst()
	{
		OpenClassic();
		List<int> stopped = new List<int>();
		main.OnSpinComplete += (sender, e) => stopped.Add(e.ReelIndex);
		Click("UI/HUD/SpinButton");
		EngineHost.RunFor(0.3f);

		main.Reels[4].SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		Assert.IsType<StopSpinningGameState>(slot.CurrentState);
		RunUntil(() => stopped.Count == 5, 5);
		// Reel 0 stops at once anyway; the others follow one by one.
		Assert.Equal(new[] { 0, 4, 1, 2, 3 }, stopped);
	}

	[Fact]
	public void BetStepsFollowTheLevelsBets()
	{
		OpenClassic();
		List<double> bets = main.Machine.GetBetsForLevel(user.Level.LevelNum).Select(b => b.BetAmount).ToList();
		int index = bets.IndexOf(user.BetAmount);

		Click("UI/HUD/BetSubtractButton");
		Assert.Equal(bets[index - 1], user.BetAmount);
		Assert.Equal(bets[index - 1], game.Bet);
		Click("UI/HUD/BetAddButton");
		Assert.Equal(bets[index], user.BetAmount);
	}

	[Fact]
	public void FreeSpinsEndWithCannotAffordSpinAndTheirTotalJoinsTheLastSpin()
	{
		OpenClassic();
		SlotMachineView free = (SlotMachineView)game.FreeSpinSlot;
		StopAt(main, "Freespin", "Freespin", "Freespin", "Bar");
		StopAt(free, "Cherry");
		double total = -1;
		free.OnCannotAffordSpin += (sender, e) => total = ((AutoSpinSlotsStateMachine)free.GetStateMachine()).TotalWinnings;

		Click("UI/HUD/SpinButton");
		RunUntil(() => game.UI.TransitionDialog.activeSelf, 15);
		Click("UI/TransitionDialog/ConfirmButton");
		RunUntil(() => total >= 0, 120);
		Assert.Equal(0, user.GetResource("FreeSpin").Count);
		Assert.True(total > 0);
		Assert.True(game.UI.FreeSpinSummaryDialog.activeSelf);

		RunUntil(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(total, slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RewardLinkRedeemsTheRewardFile()
	{
		OpenClassic();
		double credits = user.Credits;

		FB.OpenByLink(PlatformConstants.LINK_SCHEME + "://reward/welcome");
		EngineHost.RunFor(11);

		Assert.Equal(credits + 5000, user.Credits);
		Assert.Equal(user.Credits, game.UI.Credits);
		Assert.True(game.UI.UserModNotif.gameObject.activeSelf);
		Assert.Equal("Welcome back! Here are 5,000 free credits.", game.UI.UserModNotif.Text.text);
	}

	[Fact]
	public void DoubleOrNothingRedAndHeartResolveTheirRounds()
	{
		OpenClassic();
		StopAt(main, "Seven");
		Click("UI/HUD/SpinButton");
		RunUntil(() => slot.CurrentState is IdleGameState, 30);
		double credits = user.Credits;
		int drawn = user.DoubleOrNothingData.History.Count;
		DoubleOrNothingView view = (DoubleOrNothingView)game.DoubleOrNothing;

		Click("UI/DoubleOrNothingButton");
		RunUntil(() => game.CurrentScreen == view, 10);
		int rounds = 0;
		// Red (colour) first, then Heart (suit), until a loss or the session's last bet.
		for (; game.CurrentScreen == view && rounds < 5; rounds++)
		{
			RunUntil(() => view.StateMachine.CurrentState is DoubleOrNothingChoiceState, 5);
			(rounds == 0 ? view.RedButton : view.HeartButton).SimulateClick();
			RunUntil(() => !(view.StateMachine.CurrentState is DoubleOrNothingResultState) || game.CurrentScreen != view, 10);
		}
		RunUntil(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 20);

		Assert.True(rounds >= 2);
		Assert.Equal(drawn + rounds, user.DoubleOrNothingData.History.Count);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(credits + slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount, user.Credits);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HoldingSpinAutoSpinsUntilABetChange()
	{
		OpenClassic();
		tk2dUIItem spin = EngineHost.Find("UI/HUD/SpinButton").GetComponent<tk2dUIItem>();
		spin.SimulateDown();
		EngineHost.RunFor(1.1f);
		spin.SimulateUp();
		Assert.True(game.Autospinning);

		int spins = user.Stats.SpinCount;
		RunUntil(() => user.Stats.SpinCount == spins + 2, 30);
		Assert.Equal(spins + 2, user.Stats.SpinCount);

		Click("UI/HUD/BetSubtractButton");
		Assert.False(game.Autospinning);
		RunUntil(() => slot.CurrentState is IdleGameState, 30);
		spins = user.Stats.SpinCount;
		EngineHost.RunFor(5);
		Assert.Equal(spins, user.Stats.SpinCount);
	}
}

// Bonus jobs through the host's scenes: a spin on Classic starts the bonus or double-or-nothing,
// and play returns to the main slot with the result on that spin.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

public class JobsBonusTests : IDisposable
{
	static readonly string defaultData = EngineHost.PersistentDataPath;
	string data = Path.Combine(Path.GetTempPath(), "jobsbonus-" + Guid.NewGuid().ToString("N"));
	GameLogic game;
	SlotMachineView main;
	SlotsStateMachine slot;
	User user;

	public JobsBonusTests()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		EngineHost.Output += Quiet;
		DropSingletons();
		Scenes.RegisterAll();
		Application.LoadLevel("PreLobby");
		EngineHost.RunFor(10);
		UnityEngine.Object.FindObjectsOfType<MapCard>().First(c => c.MachineName == "Classic").PlayButton.SimulateClick();
		EngineHost.RunFor(5);
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
		game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
		user = UserManager.Instance.User;
	}

	// Singletons outside the engine outlive EngineHost.Reset, with the handlers of the dropped scene.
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

	// Each reel stops with the given symbol (the last one for the remaining reels) in its top row.
	void StopAt(params string[] symbols)
	{
		for (int x = 0; x < main.Config.ReelCount; x++)
		{
			int stop = main.Config.Layout[x].FindIndex(s => s.Symbol.Name == symbols[Math.Min(x, symbols.Length - 1)]);
			for (int i = 0; i < main.Config.Weights[x].Count; i++)
				main.Config.Weights[x][i] = i == stop ? 1 : 0;
		}
	}

	// Steps until done (at most that much game time), collecting completed quests as a player would.
	void RunUntil(Func<bool> done, float seconds)
	{
		for (float end = Time.time + seconds; !done() && Time.time < end; )
		{
			EngineHost.Step();
			game.UI.QuestCompleteDialog.CollectButton.SimulateClick();
		}
	}

	[Fact]
	public void PickBonusFromASpinReturnsToTheMainSlotWithItsTotalOnThatSpin()
	{
		PickRandomBonusView bonus = (PickRandomBonusView)game.Bonus;
		StopAt("BonusRound", "BonusRound", "BonusRound", "Bar");
		Click("UI/HUD/SpinButton");
		RunUntil(() => game.UI.TransitionDialog.activeSelf, 15);
		double credits = user.Credits;
		Click("UI/TransitionDialog/ConfirmButton");
		RunUntil(() => game.CurrentScreen == bonus && bonus.PromptText.text == "Pick 3!", 10);

		foreach (int item in new[] { 1, 5, 9 })
		{
			bonus.Items[item].SimulateClick();
			EngineHost.RunFor(0.5f);
		}
		double total = ((BonusStateMachine)bonus.StateMachine).TotalWinnings;
		Assert.True(total > 0);
		Assert.Equal(credits + total, user.Credits);

		RunUntil(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);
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
		StopAt("Cherry", "Cherry", "Bell");
		Click("UI/HUD/SpinButton");
		RunUntil(() => slot.CurrentState is PlayPostSpinAnimationGameState, 10);
		double won = slot.LastSpin.AllWinnings().SumResource("Credits");
		double credits = user.Credits;

		Click("UI/DoubleOrNothingButton");
		RunUntil(() => view.StateMachine.CurrentState is DoubleOrNothingChoiceState, 10);
		view.RedButton.SimulateClick();
		RunUntil(() => !(view.StateMachine.CurrentState is DoubleOrNothingResultState) || game.CurrentScreen != view, 10);
		bool red = user.DoubleOrNothingData.History.Last() is DoubleOrNothingCard.Heart or DoubleOrNothingCard.Diamond;
		if (red)
			view.TakeWinningButton.SimulateClick();
		RunUntil(() => game.CurrentScreen == main && slot.CurrentState is IdleGameState, 30);

		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Equal(red ? won : -won, slot.LastSpin.Result.Winnings.OfType<BonusWinning>().Single().Payout.Amount);
		Assert.Equal(credits + (red ? won : -won), user.Credits);
		Assert.Empty(EngineHost.Exceptions);
	}
}

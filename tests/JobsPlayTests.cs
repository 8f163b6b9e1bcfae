// Play jobs through the host's scenes: level up, quest completion and the rate-the-app flow, each
// from a spin on Classic opened from the lobby.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

public class JobsPlayTests : IDisposable
{
	static readonly string defaultData = EngineHost.PersistentDataPath;
	readonly string data = Path.Combine(Path.GetTempPath(), "jobsplay-" + Guid.NewGuid().ToString("N"));
	GameLogic game;
	SlotMachineView main;
	SlotsStateMachine slot;
	User user;
	static readonly List<string> log = new List<string>();

	// Starts the game, lets inLobby change the player once the lobby is open, then opens Classic.
	void OpenClassic(Action<User> inLobby)
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		log.Clear();
		EngineHost.Output -= log.Add;
		EngineHost.Output += log.Add;
		DropSingletons();
		Scenes.RegisterAll();
		Application.LoadLevel("PreLobby");
		for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)) == null; i++)
			EngineHost.Step();
		EngineHost.RunFor(0.5f);
		user = UserManager.Instance.User;
		if (inLobby != null)
			inLobby(user);
		UnityEngine.Object.FindObjectsOfType<MapCard>().First(c => c.MachineName == "Classic").PlayButton.SimulateClick();
		EngineHost.RunFor(5);
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
		game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
	}

	// Singletons outside the engine outlive EngineHost.Reset, with the handlers of its dropped scene.
	static void DropSingletons()
	{
		typeof(AssetBundleManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(UserManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public void Dispose()
	{
		DropSingletons();
		EngineHost.PersistentDataPath = defaultData;
		EngineHost.Output -= log.Add;
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	static void Click(string path)
	{
		EngineHost.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Step();
	}

	// Every reel stops with the given symbol (the last one for the remaining reels) in its top row.
	void StopAt(params string[] symbols)
	{
		for (int x = 0; x < main.Config.ReelCount; x++)
		{
			int stop = main.Config.Layout[x].FindIndex(s => s.Symbol.Name == symbols[Math.Min(x, symbols.Length - 1)]);
			List<double> weights = main.Config.Weights[x];
			for (int i = 0; i < weights.Count; i++)
				weights[i] = i == stop ? 1 : 0;
		}
	}

	void RunUntil(Func<bool> done, float seconds)
	{
		for (float end = Time.time + seconds; !done() && Time.time < end; )
			EngineHost.Step();
	}

	[Fact]
	public void LevelUpGrantsItsCreditsAndGoesToTheMachineItUnlocks()
	{
		OpenClassic(null);
		Level two = GameConfig.Instance.Levels[1];
		user.Exp = two.RequiredExp - 1;
		double credits = user.Credits;
		StopAt("Bell", "Bar");

		Click("UI/HUD/SpinButton");
		RunUntil(() => game.UI.LevelUpDialog.gameObject.activeSelf, 15);
		Assert.Equal("Level 2", game.UI.LevelUpDialog.LevelText.text);
		Assert.Equal(credits - slot.LastSpin.BetAmount + slot.LastSpin.AllWinnings().SumResource("Credits") + two.CreditGrant, user.Credits);

		EngineHost.RunFor(1);
		Click("UI/LevelUpDialog/GotoMachineButton");
		EngineHost.RunFor(5);
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
		// The jump leaves one machine behind it: Classic's is gone.
		game = Assert.Single(UnityEngine.Object.FindObjectsOfType<GameLogic>());
		Assert.Equal("Pairs", game.CurrentSlotMachine.Config.Name);
		Assert.Equal("Pairs", Assert.Single(UnityEngine.Object.FindObjectsOfType<LoadTarget>()).MachineName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void QuestCompleteDialogPaysItsRewardAndTheListShowsTheNextQuest()
	{
		OpenClassic(null);
		Achievement streak = UserManager.Instance.Achievements.Find(a => a.Set == "Streak");
		Quest first = streak.CurrentQuest(user);
		UserManager.Instance.SetQuestResource(first.TrackedResource, first.ResourceTarget - 1, false);
		StopAt("Bell");

		Click("UI/HUD/SpinButton");
		RunUntil(() => game.UI.QuestCompleteDialog.CollectButton.gameObject.activeInHierarchy, 15);
		Assert.Equal(first.Title, game.UI.QuestCompleteDialog.Title.text);
		double credits = user.Credits;
		Click("UI/QuestCompleteDialog/CollectButton");
		Assert.Equal(credits + first.RewardCredits, user.Credits);
		RunUntil(() => slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);

		Click("UI/HUD/QuestsButton");
		Assert.Equal(UserManager.Instance.Achievements.Count, game.UI.QuestDialog.ContentContainer.transform.childCount);
		QuestBar[] bars = UnityEngine.Object.FindObjectsOfType<QuestBar>();
		Assert.Contains(streak.SubQuests[1].Title, bars.Select(b => b.Title.text));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RateAppAsksAfterALargeWinOnTheThirdSessionDayAndFewerStarsOfferTheSupportMail()
	{
		// Entering the machine collects the daily bonus, which counts the third session day.
		OpenClassic(u =>
		{
			u.GetResource("RatingSessionDays").Count = 2;
			u.SetDate(IncentiveManager.DAILY_BONUS, DateTime.UtcNow.AddDays(-2));
		});
		StopAt("Seven");

		Click("UI/HUD/SpinButton");
		RunUntil(() => game.UI.RateAppFlow.RateAppDialog.gameObject.activeSelf, 15);
		Assert.True(game.UI.RateAppFlow.RateAppDialog.gameObject.activeSelf);
		Assert.Equal(0, user.GetResource("RatingSessionDays").Count);
		EngineHost.Step();
		Click("UI/RateAppFlow/RateAppDialog/StarButton3");
		Assert.True(game.UI.RateAppFlow.RateAppFeedback.gameObject.activeSelf);
		EngineHost.Step();
		Click("UI/RateAppFlow/RateAppFeedback/OKButton");
		Assert.Contains(log, l => l.StartsWith("OpenURL mailto:"));
		Assert.False(game.UI.RateAppFlow.IsOpen);

		// The big win's quest dialogs still hold the spin; collected, it ends.
		for (float end = Time.time + 30; !(slot.CurrentState is IdleGameState) && Time.time < end; EngineHost.Step())
			if (game.UI.QuestCompleteDialog.CollectButton.gameObject.activeInHierarchy)
				Click("UI/QuestCompleteDialog/CollectButton");
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Empty(EngineHost.Exceptions);
	}
}

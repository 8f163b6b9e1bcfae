// Shared by the tests that drive the game through the host's scenes: the game started on a fresh
// data folder, a machine opened from the lobby, its buttons clicked and its reels steered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

static class Game
{
	static readonly string defaultData = EngineHost.PersistentDataPath;
	// The data folder of the game last started.
	public static string Data;
	// Debug.Log lines and text commits since the game last started (kept off the console).
	public static readonly List<string> Output = new List<string>();

	static Game()
	{
		EngineHost.Output += Output.Add;
	}

	// A fresh engine with the host's scenes and a fresh data folder; nothing loaded yet.
	public static void Reset()
	{
		EngineHost.Reset();
		Data = Path.Combine(Path.GetTempPath(), "slots-tests-" + Guid.NewGuid().ToString("N"));
		EngineHost.PersistentDataPath = Data;
		Output.Clear();
		DropSingletons();
		Scenes.RegisterAll();
	}

	// Starts the game and runs it until the lobby is open.
	public static void StartToLobby()
	{
		Reset();
		Application.LoadLevel("PreLobby");
		RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)) != null, 20);
		EngineHost.RunFor(0.5f);
	}

	// Plays the machine's lobby card and runs until its loading screen offers Continue.
	public static GameLogic Load(string machine)
	{
		Click("Lobby/Map/Card_" + machine + "/PlayButton");
		EngineHost.RunFor(5);
		return (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
	}

	// Starts the game and enters the machine from the lobby, the player at the given level with its
	// level-up granted (the lobby is loaded again to unlock the machine's card).
	public static GameLogic Open(string machine, int level = 1)
	{
		StartToLobby();
		if (level > 1)
		{
			UserManager.Instance.User.Exp = Engine.GameConfig.Instance.Levels[level - 1].RequiredExp;
			UserManager.Instance.User.HighestGrantedLevel = level;
			Application.LoadLevel("LobbyLoader");
			EngineHost.RunFor(0.5f);
		}
		Load(machine);
		return Enter();
	}

	// Past the loading screen and the help of the machine loading behind it.
	public static GameLogic Enter()
	{
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
		return (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
	}

	// Singletons outside the engine outlive EngineHost.Reset, and with them the handlers of a
	// scene it dropped (Reset runs no OnDestroy).
	static void DropSingletons()
	{
		typeof(AssetBundleManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(UserManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(GameStateMachine).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public static void Stop()
	{
		DropSingletons();
		EngineHost.PersistentDataPath = defaultData;
		if (Data != null && Directory.Exists(Data))
			Directory.Delete(Data, true);
	}

	// A step first: a dialog shown this frame starts (and wires its buttons) in the next.
	public static void Click(string path)
	{
		EngineHost.Step();
		EngineHost.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Step();
	}

	public static bool Shown(string path)
	{
		GameObject go = EngineHost.Find(path);
		return go != null && go.activeInHierarchy;
	}

	// Each reel of the view from the first given stops with the given symbol (the last one for the
	// remaining reels) in its top row.
	public static void StopAt(SlotMachineView view, int first, params string[] symbols)
	{
		for (int x = first; x < view.Config.ReelCount; x++)
		{
			int stop = view.Config.Layout[x].FindIndex(s => s.Symbol.Name == symbols[Math.Min(x - first, symbols.Length - 1)]);
			for (int i = 0; i < view.Config.Weights[x].Count; i++)
				view.Config.Weights[x][i] = i == stop ? 1 : 0;
		}
	}

	// On the machine entered: spins its main slot stopped with three BonusRound symbols on the top
	// line (a managed machine plays its own results, up to the one that starts the bonus), confirms
	// the bonus offered and runs until the bonus has begun; the credits before the confirmation.
	public static double StartBonus(GameLogic game)
	{
		SlotMachineView main = (SlotMachineView)game.MainSlot;
		StopAt(main, 0, "BonusRound", "BonusRound", "BonusRound", "Bar");
		for (int spins = 0; spins < 3 && !game.UI.TransitionDialog.activeSelf; spins++)
		{
			Click("UI/HUD/SpinButton");
			Play(() => game.UI.TransitionDialog.activeSelf || main.GetStateMachine().CurrentState is IdleGameState, 30);
		}
		double credits = UserManager.Instance.User.Credits;
		Click("UI/TransitionDialog/ConfirmButton");
		Play(() => GameStateMachine.Instance.CurrentState is BonusGameState, 10);
		return credits;
	}

	public static void RunUntil(Func<bool> done, float seconds)
	{
		for (float end = Time.time + seconds; !done() && Time.time < end; )
			EngineHost.Step();
	}

	// Steps until done, collecting any completed quest as a player would (its dialog holds the
	// spin); the number collected.
	public static int Play(Func<bool> done, float seconds)
	{
		int collected = 0;
		for (float end = Time.time + seconds; !done() && Time.time < end; )
		{
			EngineHost.Step();
			GameLogic game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
			if (game != null && game.UI.QuestCompleteDialog.CollectButton.gameObject.activeInHierarchy)
			{
				game.UI.QuestCompleteDialog.CollectButton.SimulateClick();
				collected++;
			}
		}
		return collected;
	}
}

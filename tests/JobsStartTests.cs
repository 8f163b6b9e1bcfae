// Start, loading, menu and session jobs through the host's scenes: the game started on a fresh
// data folder, a machine opened from the lobby and driven by its buttons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Engine;
using UnityEngine;
using Xunit;

public class JobsStartTests : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "slots-jobs-" + Guid.NewGuid().ToString("N"));
	readonly List<string> output = new List<string>();
	GameLogic game;

	public JobsStartTests()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = folder;
		EngineHost.Output += output.Add;
		typeof(AssetBundleManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(UserManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Scenes.RegisterAll();
	}

	public void Dispose()
	{
		EngineHost.Output -= output.Add;
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}

	static User Player { get { return UserManager.Instance.User; } }

	void StartToLobby()
	{
		Application.LoadLevel("PreLobby");
		for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)) == null; i++)
			EngineHost.Step();
		EngineHost.RunFor(0.5f);
	}

	// Opens the machine from the lobby and runs until its loading screen offers Continue.
	void Open(string machine)
	{
		Click("Lobby/Map/Card_" + machine + "/PlayButton");
		EngineHost.RunFor(5);
		game = (GameLogic)UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
	}

	// Opens Classic and closes its loading screen and help.
	void PlayClassic()
	{
		StartToLobby();
		Open("Classic");
		Click("Loading/Content/ContinueButton");
		Click("UI/HelpDialog/PlayButton");
	}

	static void Click(string path)
	{
		EngineHost.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Step();
	}

	static bool Shown(string path)
	{
		GameObject go = EngineHost.Find(path);
		return go != null && go.activeInHierarchy;
	}

	[Fact]
	public void RemoteConfigTakingOverFiveSecondsGivesWayToTheLocalCopy()
	{
		// A content server on 127.0.0.1 that takes connections and never answers.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		string contentServer = PlatformConstants.S3_BASE;
		PlatformConstants.S3_BASE = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
		try
		{
			Application.LoadLevel("PreLobby");
			EngineHost.RunFor(4.5f);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
			EngineHost.RunFor(1);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
		}
		finally
		{
			PlatformConstants.S3_BASE = contentServer;
			server.Stop();
		}
		Assert.Contains(output, line => line.StartsWith("Stats: LoadFunnelLocalConfig"));
		Assert.DoesNotContain(output, line => line.StartsWith("Stats: LoadFunnelRemoteConfig"));
		// The local copy's overrides are in force.
		Assert.Equal(1, UserManager.Instance.GetExperiment("HighRoller"));
	}

	[Fact]
	public void MachineLoadsBehindTheLoadingScreenAndContinueShowsTheBetReminder()
	{
		StartToLobby();
		Player.BetAmount = 10;
		Click("Lobby/Map/Card_Classic/PlayButton");
		Assert.False(Shown("Loading/Content/ContinueButton"));

		EngineHost.RunFor(5);
		Assert.True(Shown("Loading/Content/ContinueButton"));
		Assert.False(Shown("UI/BetReminderDialog"));

		Click("Loading/Content/ContinueButton");
		Assert.Null(EngineHost.Find("Loading"));
		Assert.True(Shown("UI/BetReminderDialog"));
	}

	[Fact]
	public void HelpShowsOnEnteringPlayClosesItAndTheMenuOpensItAgain()
	{
		StartToLobby();
		Open("Classic");
		Click("Loading/Content/ContinueButton");
		Assert.True(Shown("UI/HelpDialog"));

		Click("UI/HelpDialog/PlayButton");
		Assert.False(Shown("UI/HelpDialog"));

		Click("UI/HUD/MenuButton");
		Click("UI/MenuDialog/HelpButton");
		Assert.False(Shown("UI/MenuDialog"));
		Assert.True(Shown("UI/HelpDialog"));
		Click("UI/HelpDialog/PlayButton");
		Assert.False(Shown("UI/HelpDialog"));
		Assert.Equal(ModalMode.Off, game.UI.Modal);
	}

	[Fact]
	public void MenuClosesOpensPurchaseMailsSupportMutesAndGoesToTheLobby()
	{
		PlayClassic();
		Click("UI/HUD/MenuButton");
		Assert.Equal(ModalMode.Dialog, game.UI.Modal);
		Click("UI/MenuDialog/CloseButton");
		Assert.False(Shown("UI/MenuDialog"));
		Assert.Equal(ModalMode.Off, game.UI.Modal);

		Click("UI/HUD/MenuButton");
		Click("UI/MenuDialog/PurchaseButton");
		Assert.True(Shown("UI/PurchaseDialog/Content"));
		Click("UI/PurchaseDialog/Content/CloseButton");

		Click("UI/HUD/MenuButton");
		Click("UI/MenuDialog/SupportButton");
		Assert.Contains(output, line => line.StartsWith("OpenURL mailto:" + PlatformConstants.SUPPORT_EMAIL));

		Click("UI/HUD/MenuButton");
		Click("UI/MenuDialog/MuteSound");
		Click("UI/MenuDialog/MuteMusic");
		Assert.True(Player.MuteSound);
		Assert.True(Player.MuteMusic);

		Click("UI/MenuDialog/MapButton");
		EngineHost.RunFor(3);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(GameLogic)));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
	}

	[Fact]
	public void OutOfCreditsCloseReturnsToPlayAndBuyOpensThePurchaseDialog()
	{
		PlayClassic();
		Player.Credits = 5;
		Click("UI/HUD/SpinButton");
		Assert.True(Shown("UI/OutOfCreditsDialog"));

		Click("UI/OutOfCreditsDialog/CloseButton");
		Assert.False(Shown("UI/OutOfCreditsDialog"));
		Assert.Equal(ModalMode.Off, game.UI.Modal);

		Click("UI/HUD/SpinButton");
		Click("UI/OutOfCreditsDialog/BuyButton");
		Assert.False(Shown("UI/OutOfCreditsDialog"));
		Assert.True(Shown("UI/PurchaseDialog/Content"));
		Assert.Equal(5, Player.Credits);
	}

	[Fact]
	public void SocialDialogWithNobodySignedInGrantsNothing()
	{
		PlayClassic();
		double credits = Player.Credits;
		Click("UI/HUD/FacebookButton");
		Assert.True(Shown("UI/FBViralDialog/Content"));
		Assert.Equal(Player.LastBundleConfig.GetGift("FBLoginReward").Count.CreditFormat(false, false, Util.DecimalFormat.NoDecimals), EngineHost.Find("UI/FBViralDialog/Content/LogInRewardAmount").GetComponent<tk2dTextMesh>().text);

		Click("UI/FBViralDialog/Content/LogInButton");
		Click("UI/FBViralDialog/Content/InviteButton");
		// The like check runs again when the game comes back with the dialog open.
		EngineHost.ApplicationPause(true);
		EngineHost.ApplicationPause(false);
		EngineHost.Step();

		Assert.Equal(credits, Player.Credits);
		Assert.Equal(0, Player.GetResource("FBLoginRewardGranted").Count);
		Assert.Equal(0, Player.GetResource("LikeRewardGranted").Count);
		Click("UI/FBViralDialog/Content/CloseButton");
		Assert.False(Shown("UI/FBViralDialog/Content"));
	}

	[Fact]
	public void BackKeySavesAndReturnsToTheLobby()
	{
		PlayClassic();
		Player.Credits += 1234;
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(3);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
		Assert.Contains("\"Credits\":" + Player.Credits + ",", File.ReadAllText(Path.Combine(folder, LocalFilePersistence.FILE_NAME)));
	}

	[Fact]
	public void DueIncentivesAreCollectedWhenTheGameResumes()
	{
		PlayClassic();
		double credits = Player.Credits;
		Player.SetDate(IncentiveManager.DAILY_BONUS, DateTime.UtcNow.AddDays(-2));

		EngineHost.ApplicationPause(true);
		Assert.Equal(credits, Player.Credits);
		EngineHost.ApplicationPause(false);
		EngineHost.RunFor(11);

		Assert.Equal(credits + Player.Level.DailyBonus, Player.Credits);
		Assert.Equal(Player.Credits, game.UI.Credits);
		Assert.True(DateTime.UtcNow - Player.GetDate(IncentiveManager.DAILY_BONUS).Value < TimeSpan.FromMinutes(1));
	}
}

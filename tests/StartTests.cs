// Start, loading, menu, ads and session tests through the host's scenes: the game started on a fresh
// data folder, a machine opened from the lobby and driven by its buttons.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Engine;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test picks its own start: the pre-lobby scene, the lobby, or a machine opened straight
/// away.
/// </summary>
public class StartTests : IDisposable
{
	/// <summary>
	/// Set only by tests that open a machine; the rest leave it null.
	/// </summary>
	GameLogic game;

	/// <summary>
	/// Called after every test, whichever scene that test left running.
	/// </summary>
	public void Dispose()
	{
		Game.Stop();
	}

	/// <summary>
	/// Looked up on each access, since the user exists only after a start has loaded one.
	/// </summary>
	static User Player { get { return UserManager.Instance.User; } }

	[Fact]
	public void RemoteConfigTakingOverFiveSecondsGivesWayToTheLocalCopy()
	{
		Game.Reset();
		// A content server on 127.0.0.1 that takes connections and never answers.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		string contentServer = PlatformConstants.S3_BASE;
		// Points the content server at the silent listener; the finally block restores it even
		// when an assertion fails.
		PlatformConstants.S3_BASE = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
		try
		{
			Application.LoadLevel("PreLobby");
			// At 4.5 seconds the lobby has not loaded, and after one more second it has, so the
			// five-second limit is what lets it through.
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
		// The stats lines in the output show that the local copy was loaded and the remote one was
		// not.
		Assert.Contains(Game.Output, line => line.StartsWith("Stats: LoadFunnelLocalConfig"));
		Assert.DoesNotContain(Game.Output, line => line.StartsWith("Stats: LoadFunnelRemoteConfig"));
		// The local copy's overrides are in force.
		Assert.Equal(1, UserManager.Instance.GetExperiment("HighRoller"));
	}

	[Fact]
	public void RemoteConfigThatFailsToDownloadGivesWayToTheLocalCopy()
	{
		Game.Reset();
		string contentServer = PlatformConstants.S3_BASE;
		// Points at a path under the data folder that the test never creates, so the download
		// fails.
		PlatformConstants.S3_BASE = "file://" + Path.Combine(Game.Data, "no-content");
		try
		{
			Application.LoadLevel("PreLobby");
			// One second is enough because a failed download does not wait out the five-second
			// limit.
			EngineHost.RunFor(1);
		}
		finally
		{
			PlatformConstants.S3_BASE = contentServer;
		}
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
		Assert.Contains(Game.Output, line => line.StartsWith("Stats: LoadFunnelLocalConfig"));
		Assert.Equal(1, UserManager.Instance.GetExperiment("HighRoller"));
	}

	[Fact]
	public void EconomyGroupBFromTheRemoteConfigOpensOfferAndSpinsIt()
	{
		// A content server whose remote config puts the player in the economy's B group.
		string content = Path.Combine(Path.GetTempPath(), "slots-content-" + Guid.NewGuid().ToString("N"));
		// A unique temp folder serves as the content server, holding only RemoteConfig.json.
		Directory.CreateDirectory(content);
		// Sets experiment E3 to 1, which puts the player in group B.
		File.WriteAllText(Path.Combine(content, "RemoteConfig.json"), "{\"Experiments\": [{\"Name\": \"E3\", \"Type\": \"Value\", \"Value\": 1}]}");
		string contentServer = PlatformConstants.S3_BASE;
		PlatformConstants.S3_BASE = "file://" + content;
		try
		{
			// The config is read during Open, so the folder can be deleted in the finally right
			// after it.
			game = Game.Open("Offer");
		}
		finally
		{
			PlatformConstants.S3_BASE = contentServer;
			Directory.Delete(content, true);
		}
		Assert.Equal(1, UserManager.Instance.GetExperiment("E3"));
		SlotsStateMachine slot = (SlotsStateMachine)game.MainSlot.GetStateMachine();
		double credits = Player.Credits;

		Game.Click("UI/HUD/SpinButton");
		Game.Play(() => slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		// The charge uses the last spin's own bet amount, since this machine's bet is not set by
		// the test.
		Assert.Equal(credits - slot.LastSpin.BetAmount + slot.LastSpin.AllWinnings().SumResource("Credits"), Player.Credits);
		Assert.NotNull(game.FreeSpinSlot.GetStateMachine());
		Assert.NotNull(game.Bonus.GetStateMachine());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MachineLoadsBehindTheLoadingScreenAndContinueShowsTheBetReminder()
	{
		Game.StartToLobby();
		// The bet is set to 10 before the machine is loaded.
		Player.BetAmount = 10;
		Game.Click("Lobby/Map/Card_Classic/PlayButton");
		// Right after the click, the loading screen does not yet offer to continue.
		Assert.False(Game.Shown("Loading/Content/ContinueButton"));

		EngineHost.RunFor(5);
		Assert.True(Game.Shown("Loading/Content/ContinueButton"));
		Assert.False(Game.Shown("UI/BetReminderDialog"));

		// Continue removes the loading scene and only then shows the bet reminder.
		Game.Click("Loading/Content/ContinueButton");
		Assert.Null(EngineHost.Find("Loading"));
		Assert.True(Game.Shown("UI/BetReminderDialog"));
	}

	[Fact]
	public void HelpShowsOnEnteringPlayClosesItAndTheMenuOpensItAgain()
	{
		Game.StartToLobby();
		// Loads Classic behind the loading screen, which the next click leaves.
		game = Game.Load("Classic");
		Game.Click("Loading/Content/ContinueButton");
		Assert.True(Game.Shown("UI/HelpDialog"));

		Game.Click("UI/HelpDialog/PlayButton");
		Assert.False(Game.Shown("UI/HelpDialog"));

		// The menu's help button closes the menu first, so only help is open.
		Game.Click("UI/HUD/MenuButton");
		Game.Click("UI/MenuDialog/HelpButton");
		Assert.False(Game.Shown("UI/MenuDialog"));
		Assert.True(Game.Shown("UI/HelpDialog"));
		Game.Click("UI/HelpDialog/PlayButton");
		Assert.False(Game.Shown("UI/HelpDialog"));
		Assert.Equal(ModalMode.Off, game.UI.Modal);
	}

	[Fact]
	public void MenuClosesOpensPurchaseMailsSupportMutesAndGoesToTheLobby()
	{
		game = Game.Open("Classic");
		Game.Click("UI/HUD/MenuButton");
		// An open menu puts the UI in dialog mode, and closing it turns the mode back off.
		Assert.Equal(ModalMode.Dialog, game.UI.Modal);
		Game.Click("UI/MenuDialog/CloseButton");
		Assert.False(Game.Shown("UI/MenuDialog"));
		Assert.Equal(ModalMode.Off, game.UI.Modal);

		Game.Click("UI/HUD/MenuButton");
		Game.Click("UI/MenuDialog/PurchaseButton");
		Assert.True(Game.Shown("UI/PurchaseDialog/Content"));
		Game.Click("UI/PurchaseDialog/Content/CloseButton");

		Game.Click("UI/HUD/MenuButton");
		Game.Click("UI/MenuDialog/SupportButton");
		// Support opens a mailto address for the support email, as seen in the output.
		Assert.Contains(Game.Output, line => line.StartsWith("OpenURL mailto:" + PlatformConstants.SUPPORT_EMAIL));

		Game.Click("UI/HUD/MenuButton");
		Game.Click("UI/MenuDialog/MuteSound");
		Game.Click("UI/MenuDialog/MuteMusic");
		Assert.True(Player.MuteSound);
		Assert.True(Player.MuteMusic);

		// Three seconds after the map button, the machine's GameLogic is gone and the lobby is
		// loaded.
		Game.Click("UI/MenuDialog/MapButton");
		EngineHost.RunFor(3);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(GameLogic)));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
	}

	[Fact]
	public void OutOfCreditsCloseReturnsToPlayAndBuyOpensThePurchaseDialog()
	{
		game = Game.Open("Classic");
		// Five credits are too few for the bet, so pressing spin shows the out-of-credits dialog.
		Player.Credits = 5;
		Game.Click("UI/HUD/SpinButton");
		Assert.True(Game.Shown("UI/OutOfCreditsDialog"));

		Game.Click("UI/OutOfCreditsDialog/CloseButton");
		Assert.False(Game.Shown("UI/OutOfCreditsDialog"));
		Assert.Equal(ModalMode.Off, game.UI.Modal);

		Game.Click("UI/HUD/SpinButton");
		Game.Click("UI/OutOfCreditsDialog/BuyButton");
		Assert.False(Game.Shown("UI/OutOfCreditsDialog"));
		Assert.True(Game.Shown("UI/PurchaseDialog/Content"));
		// Neither press charged anything.
		Assert.Equal(5, Player.Credits);
	}

	[Fact]
	public void WatchToEarnPaysItsGiftAndTheRedeemedDialogShowsIt()
	{
		game = Game.Open("Classic");
		double credits = Player.Credits;
		// The expected gift is read from the user's last bundle config.
		double gift = Player.LastBundleConfig.GetGift("WatchToEarn").Count;
		// Shown as after double-or-nothing.
		game.ToggleWatchToEarn(true);
		Game.Click("UI/WatchToEarnButton");
		Assert.True(Game.Shown("UI/WatchToEarnDialog"));

		// OK pays the gift at once and swaps this dialog for the redeemed-credits one.
		Game.Click("UI/WatchToEarnDialog/OKButton");
		Assert.False(Game.Shown("UI/WatchToEarnDialog"));
		Assert.Equal(credits + gift, Player.Credits);
		Assert.True(Game.Shown("UI/RedeemedCreditsDialog"));
		// The text uses the same credit formatting as the game.
		Assert.Equal("You earned " + Util.CreditFormat(gift, false, false, Util.DecimalFormat.OptionalDecimals) + " Credits!", game.UI.RedeemedCreditsDialog.CreditText.text);
		Assert.Equal(ModalMode.Dialog, game.UI.Modal);
	}

	[Fact]
	public void MoreGamesButtonsReachTheirPlacementAndTheJewelWaitsForItsDate()
	{
		game = Game.Open("Classic");
		// A new player's jewel waits one to three days; a click puts it off five to eight.
		Assert.True(Game.Shown("UI/MoreGamesButton"));
		// A new player's notification is not yet due.
		Assert.False(Game.Shown("UI/MoreGamesButton/Notif"));
		DateTime clicked = DateTime.UtcNow;
		Game.Click("UI/MoreGamesButton");
		// The lower bound is taken before the click and the upper bound after it, so timing cannot
		// fail the range.
		Assert.InRange(Player.Dates["MoreGamesNotif"], clicked.AddDays(5), DateTime.UtcNow.AddDays(8));
		Game.Click("UI/HUD/MenuButton");
		// Clears the output so that the check below sees only what the menu's button logged.
		Game.Output.Clear();
		Game.Click("UI/MenuDialog/MoreGamesButton");
		Assert.Contains("Ads: more games more_games (nothing shown)", Game.Output);
	}

	[Fact]
	public void MoreGamesButtonArtKeepsCyclingAfterItsFirstPass()
	{
		game = Game.Open("Classic");
		GameObject second = EngineHost.Find("UI/MoreGamesButton/Art2");
		// Art2 shows within 10 seconds and hides within 2; showing again within 11 proves the
		// cycle runs past its first pass.
		Game.RunUntil(() => second.activeSelf, 10);
		Game.RunUntil(() => !second.activeSelf, 2);
		Game.RunUntil(() => second.activeSelf, 11);
		Assert.True(second.activeSelf);
	}

	[Fact]
	public void SocialDialogWithNobodySignedInGrantsNothing()
	{
		game = Game.Open("Classic");
		double credits = Player.Credits;
		Game.Click("UI/HUD/FacebookButton");
		Assert.True(Game.Shown("UI/FBViralDialog/Content"));
		// The log-in reward shown is the bundle's FBLoginReward gift, formatted with no decimals.
		Assert.Equal(Player.LastBundleConfig.GetGift("FBLoginReward").Count.CreditFormat(false, false, Util.DecimalFormat.NoDecimals), EngineHost.Find("UI/FBViralDialog/Content/LogInRewardAmount").GetComponent<tk2dTextMesh>().text);

		// With nobody signed in, neither the log-in nor the invite press grants anything.
		Game.Click("UI/FBViralDialog/Content/LogInButton");
		Game.Click("UI/FBViralDialog/Content/InviteButton");
		// The like check runs again when the game comes back with the dialog open.
		EngineHost.ApplicationPause(true);
		EngineHost.ApplicationPause(false);
		EngineHost.Step();

		// Credits and both granted counters stay as they were.
		Assert.Equal(credits, Player.Credits);
		Assert.Equal(0, Player.GetResource("FBLoginRewardGranted").Count);
		Assert.Equal(0, Player.GetResource("LikeRewardGranted").Count);
		Game.Click("UI/FBViralDialog/Content/CloseButton");
		Assert.False(Game.Shown("UI/FBViralDialog/Content"));
	}

	[Fact]
	public void BackKeySavesAndReturnsToTheLobby()
	{
		game = Game.Open("Classic");
		Player.Credits += 1234;
		// Escape is the back key; three seconds later the lobby is loaded.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(3);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
		// The save file's text holds the new credit total as a JSON field.
		Assert.Contains("\"Credits\":" + Player.Credits + ",", File.ReadAllText(Path.Combine(Game.Data, LocalFilePersistence.FILE_NAME)));
	}

	[Fact]
	public void DueIncentivesAreCollectedWhenTheGameResumes()
	{
		game = Game.Open("Classic");
		double credits = Player.Credits;
		// A daily bonus last given two days ago is due.
		Player.SetDate(IncentiveManager.DAILY_BONUS, DateTime.UtcNow.AddDays(-2));

		// Pausing alone pays nothing; collection happens on resume.
		EngineHost.ApplicationPause(true);
		Assert.Equal(credits, Player.Credits);
		EngineHost.ApplicationPause(false);
		EngineHost.RunFor(11);

		Assert.Equal(credits + Player.Level.DailyBonus, Player.Credits);
		Assert.Equal(Player.Credits, game.UI.Credits);
		// Collecting moves the bonus date to now.
		Assert.True(DateTime.UtcNow - Player.GetDate(IncentiveManager.DAILY_BONUS).Value < TimeSpan.FromMinutes(1));
	}
}

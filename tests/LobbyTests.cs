/*
 * Tests drive the game's lobby through the engine host, and each test starts the game into the
 * lobby in its constructor and stops it in Dispose, so every test begins from a fresh lobby. Tests
 * find scene objects by hierarchy path, simulate clicks on tk2d UI items, and advance simulated
 * time with RunFor. They then assert on which objects are active, on the LoadTarget that a play
 * click leaves in the scene, and on the game state machine's current state. ClickPlay presses a
 * machine card's play button, and Target returns the scene's LoadTarget or null when none exists.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LobbyTests : IDisposable
{
	public LobbyTests()
	{
		Game.StartToLobby();
	}

	public void Dispose()
	{
		Game.Stop();
	}

	static void ClickPlay(string machine)
	{
		// The path follows the card naming pattern, so "Classic" resolves to
		// Lobby/Map/Card_Classic/PlayButton.
		EngineHost.Find("Lobby/Map/Card_" + machine + "/PlayButton").GetComponent<tk2dUIItem>().SimulateClick();
	}

	static LoadTarget Target()
	{
		return (LoadTarget)UnityEngine.Object.FindObjectOfType(typeof(LoadTarget));
	}

	[Fact]
	public void CardAboveThePlayersLevelIsLockedAndShowsTheLevel()
	{
		GameObject locked = EngineHost.Find("Lobby/Map/Card_Pachinko/LockedLevel");
		Assert.True(locked.activeSelf);
		Assert.Equal("5", locked.GetComponent<tk2dTextMesh>().text);
		Assert.False(EngineHost.Find("Lobby/Map/Card_Classic/LockedLevel").activeSelf);

		ClickPlay("Pachinko");
		EngineHost.RunFor(0.5f);
		// No LoadTarget after half a second shows that clicking play on the locked card started no
		// load.
		Assert.Null(Target());
	}

	[Fact]
	public void DownloadedBackgroundReloadsTheLobbyWhichShowsIt()
	{
		Assert.NotNull(EngineHost.Find("Lobby/Temple(Clone)"));
		Assert.IsType<LobbyGameState>(GameStateMachine.Instance.CurrentState);
	}

	[Fact]
	public void MapPinTogglesItsActionButton()
	{
		EngineHost.Find("Lobby/Map/Pin_Offer").GetComponent<tk2dUIItem>().SimulateClick();
		// Only the clicked pin shows its action, so Classic's pin stays hidden.
		Assert.True(EngineHost.Find("Lobby/Map/Pin_Offer/Action").activeSelf);
		Assert.False(EngineHost.Find("Lobby/Map/Pin_Classic/Action").activeSelf);

		// Clicking the same pin a second time hides its action again.
		EngineHost.Find("Lobby/Map/Pin_Offer").GetComponent<tk2dUIItem>().SimulateClick();
		Assert.False(EngineHost.Find("Lobby/Map/Pin_Offer/Action").activeSelf);
	}

	[Fact]
	public void PlayOnAnUnlockedCardLoadsSlotWithItsLoadTarget()
	{
		ClickPlay("Classic");
		EngineHost.RunFor(0.5f);
		LoadTarget target = Target();
		Assert.Equal("Classic", target.MachineName);
		Assert.Equal("local", target.LoadType);
		Assert.False(target.IsHighRoller);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MayanLoad)));
		Assert.Equal("Classic", SlotLoader.LatestMachine);
		// A null loader for the local Classic machine contrasts with the Wheel test, where the
		// loader carries the downloaded bundle.
		Assert.Null(SlotLoader.LatestLoader);
	}

	[Fact]
	public void RemoteMachineShowsProgressAndIsLoadedBeforeTheSlot()
	{
		Assert.False(AssetBundleManager.Instance.IsMachineLoaded("Wheel"));
		ClickPlay("Wheel");
		// The progress bar appears at once and there is still no LoadTarget, so the slot load
		// waits for the download to finish.
		Assert.True(EngineHost.Find("Lobby/Map/Card_Wheel/DownloadProgressBar").activeSelf);
		Assert.Null(Target());

		EngineHost.RunFor(1f);
		Assert.Equal("Wheel", Target().MachineName);
		Assert.True(AssetBundleManager.Instance.IsMachineLoaded("Wheel"));
		Assert.True(SlotLoader.LatestLoader.Bundle.Contains("Wheel"));
	}

	[Fact]
	public void FailedDownloadStaysInTheLobbyAndPlayRetriesIt()
	{
		string contentBase = PlatformConstants.S3_BASE;
		// A fresh, nonexistent temp directory makes the download fail, and the Guid keeps any
		// leftover directory from matching.
		PlatformConstants.S3_BASE = "file://" + Path.Combine(Path.GetTempPath(), "no-content-" + Guid.NewGuid().ToString("N"));
		try
		{
			ClickPlay("Wheel");
			EngineHost.RunFor(1f);
		}
		finally
		{
			// Restoring the base in finally lets the retry below and later tests download from the
			// real content base.
			PlatformConstants.S3_BASE = contentBase;
		}
		Assert.True(AssetBundleManager.Instance.PromotedDownloadFailure);
		Assert.False(EngineHost.Find("Lobby/Map/Card_Wheel/DownloadProgressBar").activeSelf);
		Assert.Null(Target());

		// Play again downloads it again.
		ClickPlay("Wheel");
		EngineHost.RunFor(1f);
		Assert.Equal("Wheel", Target().MachineName);
	}

	[Fact]
	public void LobbyFromAMachineAndBackEntersPlayingAgain()
	{
		ClickPlay("Classic");
		EngineHost.RunFor(2f);
		Assert.IsType<PlayingGameState>(GameStateMachine.Instance.CurrentState);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFor(1f);
		Assert.IsType<LobbyGameState>(GameStateMachine.Instance.CurrentState);

		ClickPlay("Offer");
		EngineHost.RunFor(2f);
		Assert.IsType<PlayingGameState>(GameStateMachine.Instance.CurrentState);
		// Single confirms that the earlier Classic LoadTarget is gone after returning to the
		// lobby.
		Assert.Equal("Offer", Assert.Single(UnityEngine.Object.FindObjectsOfType<LoadTarget>()).MachineName);
	}
}

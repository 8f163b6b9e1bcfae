// The start job through the host's own scenes: the game loads, the lobby opens with the player
// saved, then Classic opens, spins once and goes back to the lobby.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HostTests
{
	[Fact]
	public void StartOpensLobbyThenClassicSpinsAndReturns()
	{
		string data = Path.Combine(Path.GetTempPath(), "slots-host-" + Guid.NewGuid().ToString("N"));
		try
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = data;
			Scenes.RegisterAll();
			Application.LoadLevel("PreLobby");
			EngineHost.RunFor(10);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
			Assert.NotEmpty(Directory.GetFiles(data, "*", SearchOption.AllDirectories));

			UnityEngine.Object.FindObjectsOfType<MapCard>().First(c => c.MachineName == "Classic").PlayButton.SimulateClick();
			EngineHost.RunFor(5);
			Click("Loading/Content/ContinueButton");
			Click("UI/HelpDialog/PlayButton");
			double exp = UserManager.Instance.User.Exp;
			Click("UI/HUD/SpinButton");
			EngineHost.RunFor(10);
			Assert.True(UserManager.Instance.User.Exp > exp);

			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFor(5);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(GameLogic)));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
			Assert.Empty(EngineHost.Exceptions);
		}
		finally
		{
			if (Directory.Exists(data))
				Directory.Delete(data, true);
		}
	}

	static void Click(string path)
	{
		EngineHost.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
		EngineHost.Step();
	}
}

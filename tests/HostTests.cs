// The start job through the host's own scenes: the game loads, the lobby opens with the player
// saved, then Classic opens, spins once and goes back to the lobby.
using System.IO;
using UnityEngine;
using Xunit;

public class HostTests
{
	[Fact]
	public void StartOpensLobbyThenClassicSpinsAndReturns()
	{
		try
		{
			Game.StartToLobby();
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
			Assert.NotEmpty(Directory.GetFiles(Game.Data, "*", SearchOption.AllDirectories));

			Game.Load("Classic");
			Game.Enter();
			double exp = UserManager.Instance.User.Exp;
			Game.Click("UI/HUD/SpinButton");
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
			Game.Stop();
		}
	}
}

// The game's start through the host's own scenes: the game loads and the lobby opens with the player
// saved. (A machine's spin and the back key have their own tests: SlotScreenTests, StartTests.)
using System.IO;
using UnityEngine;
using Xunit;

public class HostTests
{
	[Fact]
	public void StartOpensTheLobbyWithThePlayerSaved()
	{
		try
		{
			Game.StartToLobby();
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LobbyLogic)));
			Assert.NotEmpty(Directory.GetFiles(Game.Data, "*", SearchOption.AllDirectories));
			Assert.Empty(EngineHost.Exceptions);
		}
		finally
		{
			Game.Stop();
		}
	}
}

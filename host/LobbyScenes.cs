// Placeholder until the lobby helper's LobbyScenes lands on main.
public static class LobbyScenes
{
	public static void Register()
	{
	}
}

// The host: does Unity's part for the game's scripts. Scene builders and the frame loop come with issue 10.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("scene PreLobby is not built yet (issue 10)");
		return 0;
	}
}

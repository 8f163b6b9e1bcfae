// Stand-in for the platform leaderboards behind LeaderboardManager: scores go to the log.
using UnityEngine;

public class LeaderboardManager
{
	private static LeaderboardManager instance;

	public static LeaderboardManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LeaderboardManager();
			}
			return instance;
		}
	}

	public void ReportScore(int score, string leaderboardName)
	{
		Debug.Log("Leaderboard: " + score + " on " + leaderboardName);
	}
}

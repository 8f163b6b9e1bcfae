// Stand-in for the outside service behind LeaderboardManager (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class LeaderboardManager
{
	public static LeaderboardManager Instance { get; set; }
	public void ReportScore(int score, string leaderboardName) { throw new NotImplementedException("issue 9"); }
}


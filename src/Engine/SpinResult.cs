/*
 * Collects one spin's outcome: winnings, reel stops and shifts, anticipation reels and symbols,
 * experience, and completed achievements and group rewards.
 */
using System.Collections.Generic;

namespace Engine
{
	public class SpinResult
	{
		public List<Winning> Winnings { get; set; }
		public List<int> FinalPositions { get; set; }
		public List<int> PositionShifts { get; set; }
		public List<int> AnticipationReels { get; set; }
		public List<Point2> AnticipatingSymbols { get; set; }
		public double SpinExp { get; set; }
		public List<Config.Achievement> CompletedAchievements { get; set; }
		public List<Config.AchievementGroupReward> CompletedGroupAchievements { get; set; }
	}

}

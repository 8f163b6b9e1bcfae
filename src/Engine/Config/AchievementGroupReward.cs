/*
 * Pairs an achievement group name with its reward text string.
 */
namespace Engine.Config
{
	public class AchievementGroupReward
	{
		public string Group { get; set; }
		public string RewardText { get; set; }
	}

}

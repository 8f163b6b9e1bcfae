using System;

namespace Engine
{
	/// <summary>
	/// One quest of an achievement: done when the player's TrackedResource reaches ResourceTarget.
	/// Its completion and the collection of its reward are kept as user resources (tokens), so a
	/// completion stays even when the tracked counter later falls (streaks, single-spin values).
	/// </summary>
	public class Quest
	{
		public string Name { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string TrackedResource { get; set; }
		public double ResourceTarget { get; set; }
		public bool AllOrNothing { get; set; }
		public double RewardCredits { get; set; }
		public string RewardExpSize { get; set; }

		public bool IsCompleted(User user)
		{
			return user.GetResource(GetCompletionToken()).Count >= 1 || user.GetResource(TrackedResource).Count >= ResourceTarget;
		}

		/// <summary>
		/// Grants the reward credits and experience once; returns the credits granted (0 when
		/// already collected).
		/// </summary>
		public double Collect(User user)
		{
			Resource collected = user.GetResource(GetCollectionToken());
			if (collected.Count >= 1)
			{
				return 0;
			}

			double exp = GetExpReward(user);
			collected.Count = 1;
			user.UpdateResource(new Resource() { Name = User.CREDITS, Count = RewardCredits });
			user.UpdateResource(new Resource() { Name = User.EXP, Count = exp });
			return RewardCredits;
		}

		/// <summary>
		/// The RewardExpSize share (from the game config) of the experience between the player's
		/// level and the next one.
		/// </summary>
		public double GetExpReward(User user)
		{
			return Math.Floor(GameConfig.Instance.QuestExpShare(RewardExpSize) * GameConfig.Instance.ExpToNextLevel(user.Level));
		}

		public string GetCollectionToken()
		{
			return "Quest_" + Name + "_Collected";
		}

		public string GetCompletionToken()
		{
			return "Quest_" + Name + "_Completed";
		}
	}

}

using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// Builds and pays the player's incentives: the install gift of a new player (pending in the
/// "InstallIncentive" resource until collected) and the level's daily bonus once a day, which also
/// counts a session day for the rate-the-app prompt (RateAppFlow).
/// </summary>
public class IncentiveManager
{
	public const string INSTALL = "InstallIncentive";
	public const string DAILY_BONUS = "DailyBonus";

	private static IncentiveManager instance;

	public static IncentiveManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new IncentiveManager();
			}
			return instance;
		}
	}

	private User user;

	public void Init(User user)
	{
		this.user = user;
	}

	/// <summary>
	/// A new player gets the install gift on the first collection; the daily bonus starts a day
	/// after install.
	/// </summary>
	public void BuildInstallIncentives()
	{
		user.GetResource(INSTALL).Count = 1;
		user.SetDate(DAILY_BONUS, DateTime.UtcNow);
	}

	/// <summary>
	/// Grants every incentive that is due and returns them; each is paid once.
	/// </summary>
	public List<Incentive> CollectRewards()
	{
		List<Incentive> collected = new List<Incentive>();

		Resource install = user.GetResource(INSTALL);
		if (install.Count >= 1)
		{
			install.Count = 0;
			collected.Add(Grant(user.LastBundleConfig.GetGift("InstallBonus")));
		}

		DateTime? lastDaily = user.GetDate(DAILY_BONUS);
		if (lastDaily == null || DateTime.UtcNow - lastDaily.Value >= TimeSpan.FromDays(1))
		{
			user.SetDate(DAILY_BONUS, DateTime.UtcNow);
			user.GetResource("RatingSessionDays").Count++;
			collected.Add(Grant(new Resource() { Name = User.CREDITS, Count = user.Level.DailyBonus }));
		}

		return collected;
	}

	private Incentive Grant(Resource reward)
	{
		user.UpdateResource(reward);
		return new Incentive() { Reward = new List<Resource>() { reward } };
	}
}

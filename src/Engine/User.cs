using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Engine
{
	/// <summary>
	/// The saved player: credits, bet, experience (the level is derived from it), named resource
	/// counters, dates, stats, mute flags, Facebook friends and double-or-nothing history.
	/// </summary>
	public class User
	{
		public const string CREDITS = "Credits";
		public const string EXP = "Exp";
		public const string WIN_POINTS = "WinPoints";

		[JsonInclude]
		public string UserID { get; private set; }
		public double Credits { get; set; }
		public double BetAmount { get; set; }
		public double Exp { get; set; }
		public int HighestGrantedLevel { get; set; }
		[JsonInclude]
		public Dictionary<string, Resource> Resources { get; private set; }
		[JsonInclude]
		public Dictionary<string, DateTime> Dates { get; private set; }
		[JsonIgnore]
		public BundleConfig LastBundleConfig { get; set; }
		[JsonInclude]
		public UserStats Stats { get; private set; }
		[JsonIgnore]
		public BuffManager BuffManager { get; private set; }
		public bool MuteMusic { get; set; }
		public bool MuteSound { get; set; }
		public string CurrentVersion { get; set; }
		public bool IsFBUser { get; set; }
		[JsonInclude]
		public Dictionary<string, FBFriend> FBFriends { get; private set; }
		[JsonInclude]
		public DoubleOrNothingData DoubleOrNothingData { get; private set; }

		/// <summary>
		/// The highest level of the game config's table whose RequiredExp the player's Exp reaches.
		/// </summary>
		[JsonIgnore]
		public Level Level
		{
			get
			{
				List<Level> levels = GameConfig.Instance.Levels;
				Level level = levels[0];
				foreach (Level l in levels)
				{
					if (l.RequiredExp <= Exp)
					{
						level = l;
					}
				}
				return level;
			}
		}

		/// <summary>
		/// The named counter, created at zero when the player has none yet.
		/// </summary>
		public Resource GetResource(string name)
		{
			Resource resource;
			if (!Resources.TryGetValue(name, out resource))
			{
				resource = new Resource() { Name = name, Count = 0 };
				Resources[name] = resource;
			}
			return resource;
		}

		/// <summary>
		/// Credits add to Credits, Exp to Exp, any other name to its counter.
		/// </summary>
		public void UpdateResource(Resource resource)
		{
			if (resource.Name == CREDITS)
			{
				Credits += resource.Count;
			}
			else if (resource.Name == EXP)
			{
				Exp += resource.Count;
			}
			else
			{
				GetResource(resource.Name).Count += resource.Count;
			}
		}

		public void UpdateResources(List<Resource> resources)
		{
			foreach (Resource resource in resources)
			{
				UpdateResource(resource);
			}
		}

		/// <summary>
		/// Credits won use up the win points a purchase granted, down to zero.
		/// </summary>
		public void DrainWinPoints(List<Resource> winnings)
		{
			Resource winPoints = GetResource(WIN_POINTS);
			winPoints.Count = Math.Max(0, winPoints.Count - winnings.SumResource(CREDITS));
		}

		public void GrantWinPoints(double winPoints)
		{
			GetResource(WIN_POINTS).Count += winPoints;
		}

		/// <summary>
		/// True when Exp has reached a level above the highest one granted so far; that level's
		/// credits are then granted, once.
		/// </summary>
		public bool CheckLevelUp()
		{
			Level level = Level;
			if (level.LevelNum <= HighestGrantedLevel)
			{
				return false;
			}

			HighestGrantedLevel = level.LevelNum;
			Credits += level.CreditGrant;
			return true;
		}

		public DateTime? GetDate(string key)
		{
			DateTime date;
			if (Dates.TryGetValue(key, out date))
			{
				return date;
			}
			return null;
		}

		public void SetDate(string key, DateTime value)
		{
			Dates[key] = value;
		}

		/// <summary>
		/// Creates whatever a new or loaded player lacks.
		/// </summary>
		public void EnsureSetup()
		{
			if (Resources == null)
			{
				Resources = new Dictionary<string, Resource>();
			}
			if (Dates == null)
			{
				Dates = new Dictionary<string, DateTime>();
			}
			if (Stats == null)
			{
				Stats = new UserStats();
			}
			if (BuffManager == null)
			{
				BuffManager = new BuffManager();
			}
			if (FBFriends == null)
			{
				FBFriends = new Dictionary<string, FBFriend>();
			}
			if (DoubleOrNothingData == null)
			{
				DoubleOrNothingData = new DoubleOrNothingData();
			}
		}

		/// <summary>
		/// A fresh identity at level 1, installed now.
		/// </summary>
		public void SetupNewUser()
		{
			UserID = Guid.NewGuid().ToString("N");
			Exp = 0;
			HighestGrantedLevel = 1;
			Stats.InstallDate = DateTime.UtcNow;
		}
	}

}

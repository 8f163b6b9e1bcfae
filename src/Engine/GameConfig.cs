using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// Game-wide settings from the "Game" asset (JSON): version, level table, quests, the XP
	/// doober rule, quest experience shares and the economy variants (luck, reward scale) chosen
	/// by the E3 experiment.
	/// </summary>
	public class GameConfig
	{
		private static GameConfig instance;

		public static GameConfig Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameConfig();
				}
				return instance;
			}
		}

		/// <summary>
		/// The "Version" of a Game asset, read without loading it.
		/// </summary>
		public static int FindVersionNumber(Stream stream)
		{
			using (JsonDocument document = JsonDocument.Parse(stream))
			{
				return document.RootElement.GetProperty("Version").GetInt32();
			}
		}

		public bool Loaded { get; private set; }
		public List<Level> Levels { get; private set; }

		private ConfigData data;
		private double[] baseCreditGrants;
		private double[] baseDailyBonuses;

		public void LoadConfig(Stream stream)
		{
			data = JsonSerializer.Deserialize<ConfigData>(stream);
			Levels = data.Levels;
			Levels.Sort((a, b) => a.LevelNum.CompareTo(b.LevelNum));
			baseCreditGrants = Levels.ConvertAll(l => l.CreditGrant).ToArray();
			baseDailyBonuses = Levels.ConvertAll(l => l.DailyBonus).ToArray();
			Loaded = true;
		}

		/// <summary>
		/// Applies the economy variant's reward scale to the level credit grants and daily bonuses.
		/// </summary>
		public void SetExperimentValues(int economyExperiment)
		{
			double scale = Economy(economyExperiment).RewardScale;
			for (int i = 0; i < Levels.Count; i++)
			{
				Levels[i].CreditGrant = Math.Floor(baseCreditGrants[i] * scale);
				Levels[i].DailyBonus = Math.Floor(baseDailyBonuses[i] * scale);
			}
		}

		/// <summary>
		/// The luck handed to a spin: the chance (0..1) that a spin paying no credits is played
		/// once more. The economy variant sets it, and a player holding win points (from a
		/// purchase) gets that variant's extra luck.
		/// </summary>
		public double CalculateLuck(User user, int economyExperiment)
		{
			EconomyData economy = Economy(economyExperiment);
			double luck = economy.Luck;
			if (user.GetResource(User.WIN_POINTS).Count > 0)
			{
				luck += economy.WinPointsLuck;
			}
			return luck;
		}

		/// <summary>
		/// How many experience doobers fly for exp gained at a level: one per ExpPerDoober times the
		/// level, rounded up, between Min and Max; none for no exp.
		/// </summary>
		public int NumberOfXpDoobers(int level, double exp)
		{
			if (exp <= 0)
			{
				return 0;
			}
			int count = (int)Math.Ceiling(exp / (data.XpDoobers.ExpPerDoober * Math.Max(1, level)));
			return Math.Min(data.XpDoobers.Max, Math.Max(data.XpDoobers.Min, count));
		}

		public Quest GetQuest(string name)
		{
			return data.Quests.Find(q => q.Name == name);
		}

		internal double QuestExpShare(string size)
		{
			double share;
			data.QuestExpShares.TryGetValue(size ?? string.Empty, out share);
			return share;
		}

		/// <summary>
		/// Experience from this level's start to the next level's; 0 at the top level.
		/// </summary>
		internal double ExpToNextLevel(Level level)
		{
			Level next = Levels.Find(l => l.LevelNum == level.LevelNum + 1);
			return next == null ? 0 : next.RequiredExp - level.RequiredExp;
		}

		private EconomyData Economy(int variant)
		{
			if (variant < 0 || variant >= data.Economy.Count)
			{
				variant = 0;
			}
			return data.Economy[variant];
		}

		private class ConfigData
		{
			public int Version { get; set; }
			public List<Level> Levels { get; set; }
			public List<Quest> Quests { get; set; }
			public Dictionary<string, double> QuestExpShares { get; set; }
			public XpDooberRule XpDoobers { get; set; }
			public List<EconomyData> Economy { get; set; }
		}

		private class XpDooberRule
		{
			public double ExpPerDoober { get; set; }
			public int Min { get; set; }
			public int Max { get; set; }
		}

		private class EconomyData
		{
			public double Luck { get; set; }
			public double WinPointsLuck { get; set; }
			public double RewardScale { get; set; }
		}
	}

}

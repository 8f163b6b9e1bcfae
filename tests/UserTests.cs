/*
 * Tests the user's data with no scene running: the engine's coroutines are drained synchronously
 * by Run. Each test starts a fresh host on its own temp data folder with the game config loaded.
 * LoadPlayer then rebuilds the user from that folder, so saving and reloading goes through the
 * real save file. The tests cover the player's lifecycle: new-player credits, save and load,
 * incentives, level-ups, quests, experiment buckets, reward files and the choice between disk and
 * built-in configs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

public class UserTests : IDisposable
{
	/// <summary>
	/// A new GUID per instance, so no two tests share a data folder.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "slots-user-" + Guid.NewGuid().ToString("N"));

	public UserTests()
	{
		EngineHost.Reset();
		// Points the host's persistent data at the temp folder before anything is loaded or saved.
		EngineHost.PersistentDataPath = folder;
		// Loaded up front because users, levels and quests depend on the game config.
		Run(new PreLobbyLogic().LoadGameConfig());
	}

	public void Dispose()
	{
		// The folder may never have been created if nothing was saved.
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	/// <summary>
	/// Drains a coroutine at once; yielded IEnumerators run to completion in place, and any other
	/// yielded value is skipped without waiting.
	/// </summary>
	static void Run(IEnumerator routine)
	{
		while (routine.MoveNext())
		{
			// Nested routines must finish before the outer one continues, as they would under a
			// coroutine runner.
			if (routine.Current is IEnumerator inner) Run(inner);
		}
	}

	static User LoadPlayer()
	{
		// Clearing the user makes Initialize load or create one from the data folder instead of
		// keeping the cached one.
		UserManager.Instance.User = null;
		Run(UserManager.Instance.Initialize());
		return UserManager.Instance.User;
	}

	[Fact]
	public void NewPlayerGetsStartingCreditsAndIsSavedAndLoadedBack()
	{
		User user = LoadPlayer();
		Assert.Equal(PlatformConstants.StartingCredits, user.Credits);
		Assert.Equal(1, user.Level.LevelNum);

		user.Credits += 250;
		user.GetResource("FreeSpin").Count = 3;
		user.MuteSound = true;
		// Saves to the temp folder so that the reload below reads it back.
		UserManager.Instance.Save();

		User loaded = LoadPlayer();
		// A new object with the same ID proves that the data came from the file.
		Assert.NotSame(user, loaded);
		Assert.Equal(user.UserID, loaded.UserID);
		Assert.Equal(PlatformConstants.StartingCredits + 250, loaded.Credits);
		Assert.Equal(3, loaded.GetResource("FreeSpin").Count);
		Assert.True(loaded.MuteSound);
		Assert.Equal(user.Stats.InstallDate, loaded.Stats.InstallDate);
		Assert.Equal(PlatformConstants.GAME_VERSION, loaded.CurrentVersion);
	}

	[Fact]
	public void InstallIncentiveIsCollectedIntoTheNewPlayerOnce()
	{
		User user = LoadPlayer();
		// The bundle config supplies the install gift and must be loaded before collecting.
		Run(new PreLobbyLogic().LoadBundleConfig(user));
		double credits = user.Credits;

		List<Incentive> incentives = IncentiveManager.Instance.CollectRewards();

		double gift = user.LastBundleConfig.GetGift("InstallBonus").Count;
		// Takes the first incentive paying a positive amount of credits and matches it to the
		// InstallBonus gift.
		Assert.Equal(gift, incentives.ConvertAll(i => i.Reward.SumResource("Credits")).Find(c => c > 0));
		Assert.Equal(credits + gift, user.Credits);
		// A second collection finds nothing left.
		Assert.Empty(IncentiveManager.Instance.CollectRewards());
	}

	[Fact]
	public void LevelUpOnEnoughExperienceGrantsItsCreditsOnce()
	{
		User user = LoadPlayer();
		double credits = user.Credits;
		// Index 1 is the second level.
		Level two = GameConfig.Instance.Levels[1];

		// One experience short of the level's requirement does not level up; the single point
		// added next does.
		user.UpdateResource(new Resource() { Name = "Exp", Count = two.RequiredExp - 1 });
		Assert.False(user.CheckLevelUp());
		user.UpdateResource(new Resource() { Name = "Exp", Count = 1 });
		Assert.True(user.CheckLevelUp());
		// A second check after the level-up grants nothing more.
		Assert.False(user.CheckLevelUp());

		Assert.Equal(2, user.Level.LevelNum);
		Assert.Equal(credits + two.CreditGrant, user.Credits);
	}

	[Fact]
	public void QuestCompletesWhenItsResourceReachesTargetAndItsRewardIsCollectedOnce()
	{
		User user = LoadPlayer();
		Achievement streak = UserManager.Instance.Achievements.Find(a => a.Set == "Streak");
		Quest first = streak.CurrentQuest(user);
		List<Achievement> completed = new List<Achievement>();
		// UserManager.Instance is shared, so the handler is removed in finally to keep it from
		// collecting other tests' completions.
		UserManager.Instance.QuestComplete += completed.Add;
		try
		{
			UserManager.Instance.SetQuestResource(first.TrackedResource, first.ResourceTarget - 1, false);
			Assert.Empty(completed);
			UserManager.Instance.SetQuestResource(first.TrackedResource, 1, true);
			// A broken streak neither undoes the completion nor announces it again.
			UserManager.Instance.SetQuestResource(first.TrackedResource, 0, false);
			Assert.Equal(new[] { streak }, completed);
			Assert.True(first.IsCompleted(user));

			double credits = user.Credits;
			double exp = user.Exp;
			// The first collect pays the reward and returns it, and the second returns 0.
			Assert.Equal(first.RewardCredits, first.Collect(user));
			Assert.Equal(0, first.Collect(user));
			Assert.Equal(credits + first.RewardCredits, user.Credits);
			Assert.Equal(exp + first.GetExpReward(user), user.Exp);
			// After collecting, the set moves on to its second sub-quest.
			Assert.Same(streak.SubQuests[1], streak.CurrentQuest(user));
		}
		finally
		{
			UserManager.Instance.QuestComplete -= completed.Add;
		}
	}

	[Fact]
	public void ExperimentOverridesWinOverDefaultsAndSplitBucketsThePlayer()
	{
		LoadPlayer();
		UserManager users = UserManager.Instance;
		// A Value override gives its value; a Split override buckets the player into Value
		// variants.
		users.SetExperimentOverrides(new List<Experiment>()
		{
			new Experiment() { Name = "DON", Type = "Value", Value = 3 },
			new Experiment() { Name = "Ads", Type = "Split", Value = 7, Salt = "test" },
		});

		Assert.Equal(3, users.GetExperiment("DON"));
		// The bucket equals CalculateVariant for the same name, count and salt, in the range 0 to
		// 6 for 7 variants.
		Assert.Equal(users.CalculateVariant("Ads", 7, "test"), users.GetExperiment("Ads"));
		Assert.InRange(users.GetExperiment("Ads"), 0, 6);
		// RateMyApp has no override and keeps its default of 1.
		Assert.Equal(1, users.GetExperiment("RateMyApp"));
	}

	[Fact]
	public void SplitExperimentsBucketAKnownPlayerTheSameOnEveryStart()
	{
		User user = LoadPlayer();
		UserManager.Instance.Save();
		string file = Path.Combine(folder, LocalFilePersistence.FILE_NAME);
		// Replaces the saved user ID in the save file so that the next load gets the fixed ID.
		File.WriteAllText(file, File.ReadAllText(file).Replace(user.UserID, "known-player"));

		Assert.Equal("known-player", LoadPlayer().UserID);
		// Empty overrides leave the default split experiments to bucket the player.
		UserManager.Instance.SetExperimentOverrides(new List<Experiment>());
		// For this ID both experiments give variant 1, and they do on every load.
		Assert.Equal(1, UserManager.Instance.GetExperiment("Ads"));
		Assert.Equal(1, UserManager.Instance.GetExperiment("Sales"));
	}

	[Fact]
	public void RewardFileFromTheContentServerChangesThePlayerOnce()
	{
		User user = LoadPlayer();
		double credits = user.Credits;
		string file = Path.Combine(AppContext.BaseDirectory, "content", "Rewards", "welcome.bytes");
		UserMod mod = new UserMod(new MemoryStream(File.ReadAllBytes(file)));

		// The first run applies the mod and returns true; a second copy read from the same bytes
		// returns false, so the credits rise by 5000 only once.
		Assert.True(mod.TryExecuteMod(user));
		Assert.False(new UserMod(new MemoryStream(File.ReadAllBytes(file))).TryExecuteMod(user));
		Assert.Equal(credits + 5000, user.Credits);
		Assert.False(string.IsNullOrEmpty(mod.Message));
	}

	[Fact]
	public void TheNewerOfDiskAndBuiltInGameAndBundlesIsUsed()
	{
		User user = LoadPlayer();
		// The data folder may not exist yet, and the disk copies are written into it.
		Directory.CreateDirectory(folder);
		// Changes a value in each built-in file so that the source of a loaded config can be told
		// apart.
		string game = File.ReadAllText(Path.Combine(EngineHost.ResourcesFolder, "Game.json")).Replace("\"CreditGrant\": 1000,", "\"CreditGrant\": 1234,");
		string bundles = File.ReadAllText(Path.Combine(EngineHost.ResourcesFolder, "Bundles.json")).Replace("50000", "77777");

		// The disk copies carry Version 2, newer than the built-in Version 1.
		File.WriteAllText(Path.Combine(folder, PreLobbyLogic.DISK_GAME_BYTES_NAME), game.Replace("\"Version\": 1", "\"Version\": 2"));
		File.WriteAllText(Path.Combine(folder, PreLobbyLogic.DISK_BUNDLE_BYTES_NAME), bundles.Replace("\"Version\": 1", "\"Version\": 2"));
		Run(new PreLobbyLogic().LoadGameConfig());
		Run(new PreLobbyLogic().LoadBundleConfig(user));
		Assert.Equal(1234, GameConfig.Instance.Levels[1].CreditGrant);
		Assert.Equal(77777, user.LastBundleConfig.HighRollerConfigs[0].CreditAmount);

		// A disk copy no newer than the built-in one is ignored.
		File.WriteAllText(Path.Combine(folder, PreLobbyLogic.DISK_GAME_BYTES_NAME), game);
		File.WriteAllText(Path.Combine(folder, PreLobbyLogic.DISK_BUNDLE_BYTES_NAME), bundles);
		Run(new PreLobbyLogic().LoadGameConfig());
		Run(new PreLobbyLogic().LoadBundleConfig(user));
		// Both values are back at the built-in 1000 and 50000.
		Assert.Equal(1000, GameConfig.Instance.Levels[1].CreditGrant);
		Assert.Equal(50000, user.LastBundleConfig.HighRollerConfigs[0].CreditAmount);
	}
}

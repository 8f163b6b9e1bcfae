// Play through the host's scenes: level up, quest completion and the rate-the-app flow, each
// from a spin on Classic opened from the lobby.
using System;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test calls OpenClassic first to set the four fields below, and Dispose calls Game.Stop
/// after every test.
/// </summary>
public class PlayTests : IDisposable
{
	GameLogic game;
	SlotMachineView main;
	SlotsStateMachine slot;
	User user;

	// Starts the game, lets inLobby change the player once the lobby is open, then opens Classic.
	void OpenClassic(Action<User> inLobby)
	{
		Game.StartToLobby();
		// The user is read only after the lobby is open, so inLobby edits the same player that
		// Classic then loads with.
		user = UserManager.Instance.User;
		if (inLobby != null)
			inLobby(user);
		Game.Load("Classic");
		game = Game.Enter();
		main = (SlotMachineView)game.MainSlot;
		slot = (SlotsStateMachine)main.GetStateMachine();
	}

	public void Dispose()
	{
		Game.Stop();
	}

	[Fact]
	public void LevelUpGrantsItsCreditsAndGoesToTheMachineItUnlocks()
	{
		OpenClassic(null);
		Level two = GameConfig.Instance.Levels[1];
		// Levels[1] is level 2, as the dialog text checked below shows; one exp short of it means
		// this spin's exp is what crosses the threshold.
		user.Exp = two.RequiredExp - 1;
		double credits = user.Credits;
		// Reels from index 0 onward are forced to stop on these symbols, so the spin's outcome
		// does not vary between runs.
		Game.StopAt(main, 0, "Bell", "Bar");

		Game.Click("UI/HUD/SpinButton");
		Game.RunUntil(() => game.UI.LevelUpDialog.gameObject.activeSelf, 15);
		Assert.Equal("Level 2", game.UI.LevelUpDialog.LevelText.text);
		// Expected balance, traced: starting credits, minus the spin's bet, plus the spin's credit
		// winnings, plus level 2's credit grant.
		Assert.Equal(credits - slot.LastSpin.BetAmount + slot.LastSpin.AllWinnings().SumResource("Credits") + two.CreditGrant, user.Credits);

		EngineHost.RunFor(1);
		Game.Click("UI/LevelUpDialog/GotoMachineButton");
		EngineHost.RunFor(5);
		Game.Enter();
		// The jump leaves one machine behind it: Classic's is gone.
		game = Assert.Single(UnityEngine.Object.FindObjectsOfType<GameLogic>());
		Assert.Equal("Pairs", game.CurrentSlotMachine.Config.Name);
		// Exactly one LoadTarget may remain, and it must name the machine the level unlocked.
		Assert.Equal("Pairs", Assert.Single(UnityEngine.Object.FindObjectsOfType<LoadTarget>()).MachineName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void QuestCompleteDialogPaysItsRewardAndTheListShowsTheNextQuest()
	{
		OpenClassic(null);
		Achievement streak = UserManager.Instance.Achievements.Find(a => a.Set == "Streak");
		Quest first = streak.CurrentQuest(user);
		// One below the quest's target, so the next spin's progress completes it.
		UserManager.Instance.SetQuestResource(first.TrackedResource, first.ResourceTarget - 1, false);
		Game.StopAt(main, 0, "Bell");

		Game.Click("UI/HUD/SpinButton");
		Game.RunUntil(() => game.UI.QuestCompleteDialog.CollectButton.gameObject.activeInHierarchy, 15);
		Assert.Equal(first.Title, game.UI.QuestCompleteDialog.Title.text);
		// Credits are read after the spin has settled into the dialog, so the check below isolates
		// the reward itself.
		double credits = user.Credits;
		Game.Click("UI/QuestCompleteDialog/CollectButton");
		Assert.Equal(credits + first.RewardCredits, user.Credits);
		Game.RunUntil(() => slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);

		Game.Click("UI/HUD/QuestsButton");
		// The quest list holds one child per achievement.
		Assert.Equal(UserManager.Instance.Achievements.Count, game.UI.QuestDialog.ContentContainer.transform.childCount);
		QuestBar[] bars = UnityEngine.Object.FindObjectsOfType<QuestBar>();
		// With the first streak quest done, its bar shows the second sub-quest's title.
		Assert.Contains(streak.SubQuests[1].Title, bars.Select(b => b.Title.text));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RateAppAsksAfterALargeWinOnTheThirdSessionDayAndFewerStarsOfferTheSupportMail()
	{
		// Entering the machine collects the daily bonus, which counts the third session day.
		OpenClassic(u =>
		{
			u.GetResource("RatingSessionDays").Count = 2;
			u.SetDate(IncentiveManager.DAILY_BONUS, DateTime.UtcNow.AddDays(-2));
		});
		Game.StopAt(main, 0, "Seven");

		Game.Click("UI/HUD/SpinButton");
		Game.RunUntil(() => game.UI.RateAppFlow.RateAppDialog.gameObject.activeSelf, 15);
		Assert.True(game.UI.RateAppFlow.RateAppDialog.gameObject.activeSelf);
		// The ask consumes the counted session days, resetting them to zero.
		Assert.Equal(0, user.GetResource("RatingSessionDays").Count);
		// Three stars take the feedback path instead of the store, ending in a mailto link written
		// to Game.Output.
		Game.Click("UI/RateAppFlow/RateAppDialog/StarButton3");
		Assert.True(game.UI.RateAppFlow.RateAppFeedback.gameObject.activeSelf);
		Game.Click("UI/RateAppFlow/RateAppFeedback/OKButton");
		Assert.Contains(Game.Output, l => l.StartsWith("OpenURL mailto:"));
		Assert.False(game.UI.RateAppFlow.IsOpen);

		// The big win's quest dialogs still hold the spin; collected, it ends.
		Game.Play(() => slot.CurrentState is IdleGameState, 30);
		Assert.IsType<IdleGameState>(slot.CurrentState);
		Assert.Empty(EngineHost.Exceptions);
	}
}

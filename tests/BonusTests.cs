using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

// The bonus games through their own state machines, machines and configs (src/Resources).
public class BonusTests
{
	User user;

	public BonusTests()
	{
		EngineHost.Reset(1);
		typeof(SlotLoader).GetProperty("LatestLoader").SetValue(null, null);
		user = new User() { Credits = 1000, BetAmount = 10 };
		user.EnsureSetup();
		UserManager.Instance.User = user;
		UserManager.Instance.Achievements = new List<Achievement>();
	}

	// The view on a fresh object, its component fields filled with blank parts (arrays of n), started.
	static T View<T>(string config, int n = 0) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T view = (T)Fill(go, typeof(T), n);
		if (config != null)
			typeof(T).GetField("ConfigName").SetValue(view, config);
		go.SetActive(true);
		EngineHost.Step();
		return view;
	}

	static Component Fill(GameObject go, Type type, int n)
	{
		Component c = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
		if (type.Assembly != typeof(GameLogic).Assembly)
			return c;
		if (c is GameLogic)
		{
			go.SetActive(false);
			((GameLogic)c).Background = Part<BGManager>(go);
			return c;
		}
		foreach (var f in type.GetFields())
		{
			Type e = f.FieldType.GetElementType();
			if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(c, Fill(Child(go, f.Name), f.FieldType, n));
			else if (e != null && typeof(Component).IsAssignableFrom(e))
			{
				Array parts = Array.CreateInstance(e, n);
				for (int i = 0; i < n; i++)
					parts.SetValue(Fill(Child(go, f.Name + i), e, n), i);
				f.SetValue(c, parts);
			}
		}
		return c;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static T Part<T>(GameObject parent) where T : Component
	{
		return Child(parent, typeof(T).Name).AddComponent<T>();
	}

	static BonusStateMachine Enter(ScreenBehavior view, BaseState state)
	{
		BonusStateMachine sm = (BonusStateMachine)view.StateMachine;
		sm.TransitionTo(state);
		return sm;
	}

	void AssertCredited(double before, BonusStateMachine sm)
	{
		Assert.True(sm.TotalWinnings > 0);
		Assert.Equal(before + sm.TotalWinnings, user.Credits);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PickCreditsItsTotalAndCompletesAfterThePicks()
	{
		var view = View<PickRandomBonusView>("ClassicBonus", 12);
		bool complete = false;
		view.OnComplete += () => complete = true;
		user.GetResource("Bonus").Count = 1;

		var sm = Enter(view, new PickRandomGameState());
		AssertCredited(1000, sm);
		Assert.Equal(0, user.GetResource("Bonus").Count);

		view.Items[4].SimulateClick();
		view.Items[4].SimulateClick();
		view.Items[0].SimulateClick();
		Assert.EndsWith("Pick 1 more", view.PromptText.text);
		view.Items[8].SimulateClick();
		EngineHost.RunFor(4);
		Assert.True(complete);
		// Three picks won, the nine other items show what they held.
		Assert.DoesNotContain(view.ItemTexts, t => t.text == "?");
		Assert.Equal(sm.TotalWinnings, new[] { 0, 4, 8 }.Sum(i => double.Parse(view.ItemTexts[i].text)));
	}

	[Fact]
	public void DealNoDealPaysTheOfferTakenAfterAPass()
	{
		var view = View<DealNoDealBonusView>("OfferBonus");
		bool complete = false;
		view.OnComplete += () => complete = true;

		var sm = Enter(view, new StartDealNoDealState());
		EngineHost.RunFor(9);
		view.RetryButton.SimulateClick();
		Assert.Equal(2, ((ChoicesDealNoDealState)sm.CurrentState).RemainingTries);
		EngineHost.RunFor(7);
		double offer = ((ChoicesDealNoDealState)sm.CurrentState).Amount;
		Assert.Equal(offer, double.Parse(view.OfferText.text.Replace(",", "")));
		Assert.InRange(offer, 50, 500);

		view.TakeButton.SimulateClick();
		Assert.Equal(offer, sm.TotalWinnings);
		AssertCredited(1000, sm);
		Assert.Equal(offer, user.GetResource("Offer_Bonus_Result").Count);
		EngineHost.RunFor(3);
		Assert.True(complete);
	}

	[Fact]
	public void FindPairCreditsThePairAndTheBoardHoldsTwoOfEachPrize()
	{
		var view = View<FindPairBonusView>("PairsBonus", 12);
		var sm = Enter(view, new FindPairGameState());
		AssertCredited(1000, sm);

		var config = new FindPairConfig(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(System.IO.Path.Combine(EngineHost.ResourcesFolder, "PairsBonus.json"))));
		var machine = new FindPairBonusMachine(config);
		for (int round = 0; round < 20; round++)
		{
			Queue<GraphicAndResource> rest;
			var picks = machine.BuildWinnings(10, out rest).ToList();
			string pair = picks.Last().Graphic;
			// Only the last pick completes a pair: the won prize is seen once before, the others at most once.
			Assert.Equal(2, picks.Count(p => p.Graphic == pair));
			Assert.Equal(picks.Count - 1, picks.Select(p => p.Graphic).Distinct().Count());
			Assert.All(picks.Concat(rest).GroupBy(p => p.Graphic), g => Assert.Equal(2, g.Count()));
			Assert.Equal(config.Prizes.Count * 2, picks.Count + rest.Count);
		}
	}

	[Fact]
	public void HiLoClimbsOnRightGuessesAndPaysTheStepReachedOnTheWrongOne()
	{
		var view = View<HiLoBonusView>("HiLoBonus", 6);
		bool complete = false;
		view.OnComplete += () => complete = true;
		var sm = Enter(view, new StartHiLoState());
		double[] ladder = { 10, 20, 40, 80, 150, 300 };
		Assert.Equal("> 10", view.RewardTexts[0].text);

		int right = 0;
		bool over = false;
		while (!over)
		{
			EngineHost.RunFor(1.1f);
			int card = (int)Enum.Parse<Rank>(view.CardText.text);
			bool higher = card < 8;
			(higher ? view.HigherButton : view.LowerButton).SimulateClick();
			int next = (int)Enum.Parse<Rank>(view.CardText.text);
			over = higher ? next <= card : next >= card;
			if (!over)
				right++;
		}
		EngineHost.RunFor(1.1f);
		Assert.True(right > 0);
		Assert.Equal(ladder[right], sm.TotalWinnings);
		AssertCredited(1000, sm);
		EngineHost.RunFor(2);
		Assert.True(complete);
	}

	[Fact]
	public void WheelCreditsEverySpinAndCompletesAfterTheLast()
	{
		// The wheel is a downloaded machine: its bonus config is in its bundle on the content server.
		var www = new WWW("file://" + System.IO.Path.Combine(AppContext.BaseDirectory, "content", "Content", "1.0", "Android", "Wheel.unity3d"));
		EngineHost.Step();
		var loader = Activator.CreateInstance(typeof(SlotLoader), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new object[] { www.assetBundle }, null);
		typeof(SlotLoader).GetProperty("LatestLoader").SetValue(null, loader);
		var view = View<WheelBonusView>("WheelBonus");
		bool complete = false;
		view.OnComplete += () => complete = true;
		var sm = Enter(view, new WheelGameState());
		AssertCredited(1000, sm);

		while (!complete && EngineHost.Exceptions.Count == 0 && view.PromptText.text.StartsWith("Spins"))
		{
			view.SpinButton.SimulateClick();
			EngineHost.RunFor(3);
		}
		Assert.Equal(sm.TotalWinnings, double.Parse(view.WinningText.text.Replace(",", "")));
		EngineHost.RunFor(2);
		Assert.True(complete);
	}

	[Fact]
	public void PachinkoCreditsEachBallsRewardAsItLands()
	{
		var view = View<PachinkoBonusView>("PachinkoBonus");
		bool complete = false;
		view.OnComplete += () => complete = true;
		var rewards = new List<double>();
		view.OnReward += r => rewards.Add(r.Reward.Count);
		var sm = Enter(view, new PachinkoBonusState());

		for (int ball = 0; ball < 5; ball++)
		{
			view.DropButton.SimulateClick();
			view.DropButton.SimulateClick();
			EngineHost.RunFor(1.1f);
			Assert.Equal(ball + 1, rewards.Count);
			Assert.Equal(1000 + rewards.Sum(), user.Credits);
		}
		Assert.Equal(rewards.Sum(), sm.TotalWinnings);
		AssertCredited(1000, sm);
		EngineHost.RunFor(2);
		Assert.True(complete);
	}

	[Fact]
	public void DoubleOrNothingPaysTwiceOnTheColourFourTimesOnTheSuitElseNothing()
	{
		var machine = new DoubleOrNothingMachine();
		var data = new DoubleOrNothingData();
		var seen = new HashSet<double>();
		for (int i = 0; i < 40; i++)
		{
			double twice, four;
			var card = machine.Double(data, DoubleOrNothingColor.Black, 100, 10, i == 0, 0, out twice);
			bool black = card == DoubleOrNothingCard.Club || card == DoubleOrNothingCard.Spade;
			Assert.Equal(black ? 200 : 0, twice);
			card = machine.Double(data, DoubleOrNothingColor.Red, 100, 10, false, 0, out twice);
			Assert.Equal(card == DoubleOrNothingCard.Diamond || card == DoubleOrNothingCard.Heart ? 200 : 0, twice);
			card = machine.Quad(data, DoubleOrNothingCard.Heart, 100, 10, false, 0, out four);
			Assert.Equal(card == DoubleOrNothingCard.Heart ? 400 : 0, four);
			Assert.Equal(card, data.History.Last());
			seen.Add(twice);
			seen.Add(four);
		}
		Assert.Equal(new HashSet<double> { 0, 200, 400 }, seen);
		Assert.Equal(6, data.History.Count);
	}

	[Fact]
	public void DoubleOrNothingLossTakesBackOnlyTheSpinsWinnings()
	{
		user.Credits = 100;
		var view = View<DoubleOrNothingView>(null);
		bool complete = false;
		view.OnComplete += () => complete = true;
		var sm = Enter(view, new DoubleOrNothingChoiceState(100, 100, 0));

		while (!complete)
		{
			view.SpadeButton.SimulateClick();
			EngineHost.RunFor(2);
		}
		Assert.Equal(DoubleOrNothingCard.Spade == user.DoubleOrNothingData.History.Last() ? 100 * 1024 - 100 : -100, sm.TotalWinnings);
		Assert.Equal(100 + sm.TotalWinnings, user.Credits);
		Assert.True(user.Credits >= 0);
		Assert.Empty(EngineHost.Exceptions);
	}
}

/*
 * Tests the engine's slot model directly, with no scene running. Open reads a JSON machine config
 * from the Resources folder beside the test binary. Load wraps that config in a SlotMachine and,
 * when managed, also gives it the machine's recorded results. Tests then spin with Play, either
 * with a fresh NewUser or with one user on one machine over several spins. Those spins walk the
 * managed results in order, so each test names the spin whose result it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class SlotMachineTests
{
	/// <summary>
	/// Returns an open stream that the caller must dispose; the name gets a ".json" extension.
	/// </summary>
	static Stream Open(string name)
	{
		return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json"));
	}

	/// <summary>
	/// With managed set, the file "&lt;name&gt;Results" is read into a MachineResultCollection and
	/// handed to the machine beside its config; otherwise the machine gets null results.
	/// </summary>
	static SlotMachine Load(string name, bool managed = false)
	{
		MachineResultCollection results = null;
		if (managed)
		{
			results = new MachineResultCollection();
			using (Stream s = Open(name + "Results")) results.ReadFromFile(s);
		}
		// The config is read inside the using block, so it is fully loaded before the stream
		// closes.
		using (Stream s = Open(name)) return new SlotMachine(new SlotConfig(s), results);
	}

	/// <summary>
	/// Every assertion that works out a credit total starts from these 10000 credits and the bet of
	/// 100 set here, after EnsureSetup.
	/// </summary>
	static User NewUser()
	{
		User user = new User();
		user.EnsureSetup();
		user.Credits = 10000;
		user.BetAmount = 100;
		return user;
	}

	/// <summary>
	/// Spins once at the user's current bet and charges that user; managed defaults to true, so
	/// tests on unmanaged machines must pass false.
	/// </summary>
	static Spin Play(SlotMachine machine, User user, bool managed = true)
	{
		return machine.Spin(user.BetAmount, user, 0, 0, 1, false, managed);
	}

	[Fact]
	public void ALineWinPaysItsPayoutTimesTheLineBet()
	{
		// Offer's first managed result: Cherry x3 and Cherry x2 lines, paying 3 and 1 line bets.
		User user = NewUser();
		// A fresh machine, so this is its first managed result.
		Spin spin = Play(Load("Offer", true), user);

		List<WinningLine> lines = spin.Result.Winnings.OfType<WinningLine>().ToList();
		Assert.Equal(new[] { 2, 3 }, lines.Select(l => l.Payout.Count).OrderBy(c => c));
		// The 3 and 1 line bets come to 40 credits, so each line bet is worth 10 of the 100 bet.
		Assert.Equal(40, spin.AllWinnings().SumResource("Credits"));
		Assert.Equal(10000 - 100 + 40, user.Credits);
	}

	[Fact]
	public void WildsStandInForTheLineSymbol()
	{
		SlotMachine machine = Load("Offer", true);
		User user = NewUser();
		Spin spin = null;
		// Only the fourth spin is checked; the first three step through earlier results.
		for (int i = 0; i < 4; i++) spin = Play(machine, user);

		// Takes the first line whose counted symbols include a wild; only the first Payout.Count
		// positions count toward the line.
		WinningLine line = spin.Result.Winnings.OfType<WinningLine>().First(l => l.Symbols.Take(l.Payout.Count).Any(s => s.Symbol.IsWild()));
		Assert.False(line.Payout.Symbol.IsWild());
		// Every counted position is either wild or the line's own symbol.
		Assert.All(line.Symbols.Take(line.Payout.Count), s => Assert.True(s.Symbol.IsWild() || s.Symbol == line.Payout.Symbol));
	}

	[Fact]
	public void ScattersPayAnywhereAndTriggerFreeSpins()
	{
		SlotMachine machine = Load("Offer", true);
		User user = NewUser();
		Spin spin = null;
		// The seventh managed result is the scatter spin.
		for (int i = 0; i < 7; i++) spin = Play(machine, user);

		WinningScatter scatter = spin.Result.Winnings.OfType<WinningScatter>().First(w => w.Payout.RewardType == "Credits");
		Assert.Equal(3, scatter.Matches.Count);
		// More than one distinct row among the matches shows that the scatter pays off a single
		// line.
		Assert.True(scatter.Matches.Select(m => m.y).Distinct().Count() > 1);
		// Five free spins after seven spins, while the check below finds none after three.
		Assert.Equal(5, user.GetResource("FreeSpin").Count);
	}

	[Fact]
	public void BonusSymbolsSetTheBonusCounter()
	{
		SlotMachine machine = Load("Offer", true);
		User user = NewUser();
		for (int i = 0; i < 3; i++) Play(machine, user);

		Assert.Equal(1, user.GetResource("Bonus").Count);
		// The bonus comes before any free spins have been granted.
		Assert.Equal(0, user.GetResource("FreeSpin").Count);
	}

	[Fact]
	public void AManagedMachinePlaysItsResultsInOrder()
	{
		List<List<int>> expected;
		using (Stream s = Open("OfferResults")) expected = System.Text.Json.JsonSerializer.Deserialize<List<List<int>>>(s);
		SlotMachine machine = Load("Offer", true);
		User user = NewUser();

		// The loop runs Count + 1 times, so the last spin checks for a wrap back to the first
		// result: with 3 results, i = 3 gives 3 % 3 = 0.
		for (int i = 0; i <= expected.Count; i++)
		{
			Assert.Equal(expected[i % expected.Count], Play(machine, user).Result.FinalPositions);
		}
	}

	[Fact]
	public void TheSpinCostLeavesTheBetResource()
	{
		// The second managed result wins nothing: the main slot takes the bet in credits.
		SlotMachine machine = Load("Offer", true);
		User user = NewUser();
		// Spends the first managed result so that the next spin uses the losing second one.
		Play(machine, user);
		double credits = user.Credits;
		Spin loss = Play(machine, user);
		Assert.DoesNotContain(loss.AllWinnings(), r => r.Name == "Credits");
		// A losing spin costs exactly the 100 bet.
		Assert.Equal(credits - 100, user.Credits);

		// The free-spin slot takes one free spin and no credits.
		EngineHost.Reset(3);
		// The unmanaged ClassicFreeSpin machine is played after a host reset, starting from three
		// free spins.
		user.GetResource("FreeSpin").Count = 3;
		credits = user.Credits;
		Spin free = Play(Load("ClassicFreeSpin"), user, false);
		// One free spin is spent, so 3 becomes 2 plus whatever free spins the spin won.
		Assert.Equal(2 + free.AllWinnings().SumResource("FreeSpin"), user.GetResource("FreeSpin").Count);
		Assert.Equal(credits + free.AllWinnings().SumResource("Credits"), user.Credits);
	}

	[Fact]
	public void BetsGrowWithTheLevel()
	{
		SlotMachine machine = Load("Classic");
		List<double> level1 = machine.GetBetsForLevel(1).Select(b => b.BetAmount).ToList();
		List<double> level10 = machine.GetBetsForLevel(10).Select(b => b.BetAmount).ToList();

		// Level 10 offers more bets than level 1 and starts with the same ones, in ascending
		// order.
		Assert.True(level10.Count > level1.Count);
		Assert.Equal(level1, level10.Take(level1.Count));
		Assert.Equal(level10.OrderBy(b => b), level10);
	}

	// A later tier's trial stays locked while the open tier is not complete, however much of its
	// resource is held; it completes on the spin its tier opens. Each completes once.
	[Fact]
	public void HighRollerTrialsCompleteOnceAndALaterTierOnlyOnceTheOpenTierIsComplete()
	{
		// Every spin on the unmanaged HighRoller machine runs after this reset.
		EngineHost.Reset(7);
		User user = NewUser();
		user.GetResource("Fire").Count = 10;
		SlotMachine machine = Load("HighRoller");

		Assert.Equal(new[] { "Fire3" }, Play(machine, user, false).Result.CompletedAchievements.Select(a => a.Id));
		user.GetResource("Water").Count = 3;
		Spin open = Play(machine, user, false);
		// Water3 and Fire10 complete on the same spin and in that order, and Fire10 completes only
		// once Water3 does.
		Assert.Equal(new[] { "Water3", "Fire10" }, open.Result.CompletedAchievements.Select(a => a.Id));
		Assert.Equal("Bronze", open.Result.CompletedGroupAchievements.Single().Group);
		Assert.Empty(Play(machine, user, false).Result.CompletedAchievements);
	}

	[Fact]
	public void HoldingTheTradeCostTradesItForFreeSpins()
	{
		EngineHost.Reset(9);
		User user = NewUser();
		user.GetResource("Lightning").Count = 5;
		Spin spin = Play(Load("HighRoller"), user, false);

		// The trade shows up as two winnings: a source taking the 5 Lightning held and a result
		// paying free spins.
		Assert.Equal(-5, spin.Result.Winnings.OfType<TradeSource>().Single().Payout.Amount);
		Assert.Equal("FreeSpin", spin.Result.Winnings.OfType<TradeResult>().Single().Payout.RewardType);
		// The user's Lightning minus the starting 5 equals the sum of Lightning winnings, so the
		// -5 source is counted there.
		Assert.Equal(spin.AllWinnings().SumResource("Lightning"), user.GetResource("Lightning").Count - 5);
		Assert.Equal(spin.AllWinnings().SumResource("FreeSpin"), user.GetResource("FreeSpin").Count);
		// Free spins start at 0, so their count is the spin's whole free-spin payout.
		Assert.True(user.GetResource("FreeSpin").Count >= 8);
	}
}

using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

// The rules of the bonus machines, on their own (the bonus games are played in BonusGameTests).
public class BonusTests
{
	public BonusTests()
	{
		EngineHost.Reset(1);
	}

	[Fact]
	public void FindPairBoardHoldsTwoOfEachPrizeAndOnlyTheLastPickCompletesAPair()
	{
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
}

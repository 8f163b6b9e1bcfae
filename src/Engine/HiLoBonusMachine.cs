using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	/// <summary>
	/// Higher/lower card bonus. Cards are Two (2) to Ace (14); a card equal to the current one
	/// loses. The round only ends on a wrong guess, so the last pick (Final) is the card that ends
	/// it: the ladder tops out after GetTotalPicks() - 1 right guesses.
	/// </summary>
	public class HiLoBonusMachine : BonusMachine
	{
		public HiLoBonusMachine(HiLoConfig config)
		{
			Config = config;
		}

		public HiLoConfig Config { get; private set; }

		public List<double> GetRewards(double betAmount)
		{
			return Config.Rewards.Select(r => r * betAmount).ToList();
		}

		public int GetTotalPicks()
		{
			return Config.Rewards.Count;
		}

		/// <summary>
		/// None draws any card (the first one). Normal draws fairly; FinalTwo wins with at most
		/// FinalTwoWinChance; Final always loses.
		/// </summary>
		public bool GetNextValue(int currentValue, HiLoChoice choice, HiLoNextFilter filter, out int nextValue)
		{
			if (filter == HiLoNextFilter.None)
			{
				nextValue = UnityEngine.Random.Range((int)Rank.Two, (int)Rank.Ace + 1);
				return true;
			}

			List<int> wins = new List<int>();
			List<int> losses = new List<int>();
			for (int v = (int)Rank.Two; v <= (int)Rank.Ace; v++)
			{
				if ((choice == HiLoChoice.Higher && v > currentValue) || (choice == HiLoChoice.Lower && v < currentValue))
					wins.Add(v);
				else
					losses.Add(v);
			}

			double winChance = wins.Count / (double)(wins.Count + losses.Count);
			if (filter == HiLoNextFilter.Final)
				winChance = 0;
			else if (filter == HiLoNextFilter.FinalTwo)
				winChance = Math.Min(winChance, Config.FinalTwoWinChance);

			bool success = wins.Count > 0 && UnityEngine.Random.value < winChance;
			List<int> from = success ? wins : losses;
			nextValue = from[UnityEngine.Random.Range(0, from.Count)];
			return success;
		}

		public double GetReward(int step, double betAmount)
		{
			return Config.Rewards[step] * betAmount;
		}
	}

}

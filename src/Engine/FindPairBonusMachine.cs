using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	public class FindPairBonusMachine : BonusMachine
	{
		FindPairConfig Config;

		public FindPairBonusMachine(FindPairConfig config)
		{
			Config = config;
		}

		/// <summary>
		/// The picks in order: some other prizes once each, the won prize once among them, and the
		/// won prize again last (the pair, and the total credited). nonWinnings are the tiles left
		/// on the board: the other halves of the prizes seen once and both tiles of every prize
		/// not seen, shuffled.
		/// </summary>
		public Queue<GraphicAndResource> BuildWinnings(double betAmount, out Queue<GraphicAndResource> nonWinnings)
		{
			int won = PickWeighted(Config.Prizes.Select(p => p.Weight).ToList());

			List<int> others = Enumerable.Range(0, Config.Prizes.Count).Where(i => i != won).ToList();
			Shuffle(others);
			int seen = UnityEngine.Random.Range(0, others.Count + 1);

			List<int> picks = others.Take(seen).ToList();
			picks.Insert(UnityEngine.Random.Range(0, picks.Count + 1), won);
			picks.Add(won);

			List<int> left = new List<int>(others.Take(seen));
			foreach (int i in others.Skip(seen))
			{
				left.Add(i);
				left.Add(i);
			}
			Shuffle(left);

			nonWinnings = new Queue<GraphicAndResource>(left.Select(i => Prize(i, betAmount)));
			return new Queue<GraphicAndResource>(picks.Select(i => Prize(i, betAmount)));
		}

		GraphicAndResource Prize(int index, double betAmount)
		{
			FindPairConfig.Prize p = Config.Prizes[index];
			return new GraphicAndResource() { Name = "Credits", Count = p.Multiplier * betAmount, Graphic = p.Graphic };
		}

		static void Shuffle(List<int> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				int t = list[i];
				list[i] = list[j];
				list[j] = t;
			}
		}
	}

}

using System.Collections.Generic;

namespace Engine
{
	public class BonusMachine
	{
		/// <summary>
		/// Index drawn at random with the given weights (UnityEngine.Random, so the run's seed
		/// governs it).
		/// </summary>
		internal static int PickWeighted(IList<double> weights)
		{
			double total = 0;
			foreach (double w in weights)
				total += w;

			double r = UnityEngine.Random.value * total;
			for (int i = 0; i < weights.Count; i++)
			{
				if (r < weights[i])
					return i;
				r -= weights[i];
			}
			return weights.Count - 1;
		}
	}

}

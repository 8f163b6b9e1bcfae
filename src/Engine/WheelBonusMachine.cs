using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// Wheel bonus: Spins spins of a wheel of weighted segments.
	/// </summary>
	public class WheelBonusMachine : BonusMachine
	{
		public string Name { get; private set; }
		public int Spins { get; private set; }
		List<WheelPosition> Positions = new List<WheelPosition>();

		public WheelBonusMachine(Stream stream)
		{
			using (JsonDocument doc = JsonDocument.Parse(stream))
			{
				JsonElement root = doc.RootElement;
				Name = root.GetProperty("Name").GetString();
				Spins = root.GetProperty("Spins").GetInt32();
				foreach (JsonElement p in root.GetProperty("Positions").EnumerateArray())
					Positions.Add(new WheelPosition() { Multiplier = p.GetProperty("Multiplier").GetDouble(), Weight = p.GetProperty("Weight").GetDouble() });
			}
		}

		/// <summary>
		/// Every spin of the round, drawn up front. Winning is the multiplier: the bet is applied
		/// by the caller.
		/// </summary>
		public Queue<WheelResult> GetResults(double betAmount)
		{
			List<double> weights = Positions.Select(p => p.Weight).ToList();
			Queue<WheelResult> results = new Queue<WheelResult>();
			for (int i = 0; i < Spins; i++)
			{
				int stop = PickWeighted(weights);
				results.Enqueue(new WheelResult() { Position = stop, Winning = Positions[stop].Multiplier });
			}
			return results;
		}

		public List<WheelPosition> GetPositions()
		{
			return Positions;
		}
	}

}

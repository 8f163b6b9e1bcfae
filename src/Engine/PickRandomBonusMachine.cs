using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// Pick-a-prize bonus: Items covered prizes, Picks of them chosen by the player. Each prize is
	/// Multiplier times the bet in credits, drawn with a chance in proportion to its Weight.
	/// </summary>
	public class PickRandomBonusMachine : BonusMachine
	{
		public string Name { get; private set; }
		public int Picks { get; private set; }
		public int Items { get; private set; }
		List<double> Multipliers = new List<double>();
		List<double> Weights = new List<double>();

		public PickRandomBonusMachine(Stream stream)
		{
			using (JsonDocument doc = JsonDocument.Parse(stream))
			{
				JsonElement root = doc.RootElement;
				Name = root.GetProperty("Name").GetString();
				Picks = root.GetProperty("Picks").GetInt32();
				Items = root.GetProperty("Items").GetInt32();
				foreach (JsonElement p in root.GetProperty("Prizes").EnumerateArray())
				{
					Multipliers.Add(p.GetProperty("Multiplier").GetDouble());
					Weights.Add(p.GetProperty("Weight").GetDouble());
				}
			}
		}

		/// <summary>
		/// The prizes the player's picks reveal, in order, and the prizes prepicked for the items
		/// left unpicked (shown afterwards, not won).
		/// </summary>
		public Queue<Resource> BuildWinnings(double betAmount, out Queue<Resource> prepickedWinnings)
		{
			prepickedWinnings = new Queue<Resource>(Enumerable.Range(0, Items - Picks).Select(i => Draw(betAmount)));
			return new Queue<Resource>(Enumerable.Range(0, Picks).Select(i => Draw(betAmount)));
		}

		Resource Draw(double betAmount)
		{
			return new Resource() { Name = "Credits", Count = Multipliers[PickWeighted(Weights)] * betAmount };
		}
	}

}

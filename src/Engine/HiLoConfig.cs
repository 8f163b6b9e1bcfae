using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// Rewards: the ladder, in multiples of the bet, paid for 0, 1, 2... right guesses; its length
	/// is the number of picks. FinalTwoWinChance caps the chance to win the pick before the last.
	/// </summary>
	public class HiLoConfig
	{
		public HiLoConfig(Stream stream)
		{
			Rewards = new List<double>();
			using (JsonDocument doc = JsonDocument.Parse(stream))
			{
				JsonElement root = doc.RootElement;
				Name = root.GetProperty("Name").GetString();
				foreach (JsonElement r in root.GetProperty("Rewards").EnumerateArray())
					Rewards.Add(r.GetDouble());
				FinalTwoWinChance = root.GetProperty("FinalTwoWinChance").GetDouble();
			}
		}

		public string Name { get; private set; }
		public List<double> Rewards { get; private set; }
		public double FinalTwoWinChance { get; private set; }
	}

}

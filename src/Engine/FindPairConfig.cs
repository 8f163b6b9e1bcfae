using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// The board holds two tiles of each prize; a prize pays Multiplier times the bet and is the
	/// pair found with a chance in proportion to its Weight.
	/// </summary>
	public class FindPairConfig
	{
		public class Prize
		{
			public string Graphic;
			public double Multiplier;
			public double Weight;
		}

		public FindPairConfig(Stream stream)
		{
			using (JsonDocument doc = JsonDocument.Parse(stream))
			{
				JsonElement root = doc.RootElement;
				Name = root.GetProperty("Name").GetString();
				Prizes = new List<Prize>();
				foreach (JsonElement p in root.GetProperty("Prizes").EnumerateArray())
				{
					Prizes.Add(new Prize {
						Graphic = p.GetProperty("Graphic").GetString(),
						Multiplier = p.GetProperty("Multiplier").GetDouble(),
						Weight = p.GetProperty("Weight").GetDouble()
					});
				}
			}
		}

		public string Name { get; private set; }
		public List<Prize> Prizes { get; private set; }
	}

}

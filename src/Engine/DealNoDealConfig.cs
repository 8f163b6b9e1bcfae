using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// Offers lie between MinMultiplier and MaxMultiplier times the bet; NumPicks is the number of
	/// offers the player may pass.
	/// </summary>
	public class DealNoDealConfig
	{
		public DealNoDealConfig(Stream stream)
		{
			using (JsonDocument doc = JsonDocument.Parse(stream))
			{
				JsonElement root = doc.RootElement;
				Name = root.GetProperty("Name").GetString();
				NumPicks = root.GetProperty("NumPicks").GetInt32();
				MinMultiplier = root.GetProperty("MinMultiplier").GetDouble();
				MaxMultiplier = root.GetProperty("MaxMultiplier").GetDouble();
			}
		}

		public string Name { get; private set; }
		public int NumPicks { get; private set; }
		public double MinMultiplier { get; private set; }
		public double MaxMultiplier { get; private set; }
	}

}

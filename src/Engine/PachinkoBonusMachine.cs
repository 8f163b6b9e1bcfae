using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// Pachinko bonus: Balls balls fall through rows of pins into pockets that pay Multiplier times
	/// the bet. Each pin sends the ball left or right, so the middle pockets are hit most.
	/// </summary>
	public class PachinkoBonusMachine : BonusMachine
	{
		public string Name { get; private set; }
		int Balls;
		public List<double> Pockets { get; private set; }

		public PachinkoBonusMachine(Stream stream)
		{
			Pockets = new List<double>();
			using (JsonDocument doc = JsonDocument.Parse(stream))
			{
				JsonElement root = doc.RootElement;
				Name = root.GetProperty("Name").GetString();
				Balls = root.GetProperty("Balls").GetInt32();
				foreach (JsonElement p in root.GetProperty("Pockets").EnumerateArray())
					Pockets.Add(p.GetDouble());
			}
		}

		public int GetBallCount()
		{
			return Balls;
		}

		/// <summary>
		/// One ball: one pin per row, Pockets.Count - 1 rows.
		/// </summary>
		public PachinkoReward DropBall(double betAmount)
		{
			int pocket = 0;
			for (int row = 0; row < Pockets.Count - 1; row++)
			{
				if (UnityEngine.Random.Range(0, 2) == 1)
					pocket++;
			}
			return new PachinkoReward() { Pocket = pocket, Reward = new Resource() { Name = "Credits", Count = Pockets[pocket] * betAmount } };
		}
	}

}

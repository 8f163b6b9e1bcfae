using System.Collections.Generic;
using System.IO;

namespace Engine
{
	public class MachineResultCollection
	{
		// Each result is the stop position of every reel, played in order and then from the start again.
		private List<List<int>> Results = new List<List<int>>();
		private int NextIndex;

		/// <summary>
		/// Reads a JSON array of results, each an array of reel stop positions.
		/// </summary>
		public void ReadFromFile(Stream stream)
		{
			Results = System.Text.Json.JsonSerializer.Deserialize<List<List<int>>>(stream);
			NextIndex = 0;
		}

		internal List<int> Next()
		{
			List<int> result = Results[NextIndex];
			NextIndex = (NextIndex + 1) % Results.Count;
			return result;
		}
	}

}

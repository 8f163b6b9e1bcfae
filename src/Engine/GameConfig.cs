using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class GameConfig
	{
		public static GameConfig Instance { get; set; }
		public static int FindVersionNumber(Stream stream) { throw new NotImplementedException("issue 4"); }
		public bool Loaded { get; set; }
		public List<Level> Levels { get; set; }
		public void LoadConfig(Stream stream) { throw new NotImplementedException("issue 4"); }
		public void SetExperimentValues(int economyExperiment) { throw new NotImplementedException("issue 4"); }
		public double CalculateLuck(User user, int economyExperiment) { throw new NotImplementedException("issue 4"); }
		public int NumberOfXpDoobers(int level, double exp) { throw new NotImplementedException("issue 4"); }
		public Quest GetQuest(string name) { throw new NotImplementedException("issue 4"); }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Quest
	{
		public string Name { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string TrackedResource { get; set; }
		public double ResourceTarget { get; set; }
		public bool AllOrNothing { get; set; }
		public double RewardCredits { get; set; }
		public string RewardExpSize { get; set; }
		public bool IsCompleted(User user) { throw new NotImplementedException("issue 4"); }
		public double Collect(User user) { throw new NotImplementedException("issue 4"); }
		public double GetExpReward(User user) { throw new NotImplementedException("issue 4"); }
		public string GetCollectionToken() { throw new NotImplementedException("issue 4"); }
		public string GetCompletionToken() { throw new NotImplementedException("issue 4"); }
	}

}

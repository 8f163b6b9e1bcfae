using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class BundleConfig
	{
		public BundleConfig(Stream stream) { }
		public static int FindVersionNumber(Stream stream) { throw new NotImplementedException("issue 4"); }
		public int LobbyCardsVersion { get; set; }
		public List<HighRollerConfig> HighRollerConfigs { get; set; }
		public Resource GetGift(string name) { throw new NotImplementedException("issue 4"); }
		public List<BundleDescription> GetBundles(int experiment) { throw new NotImplementedException("issue 4"); }
		public BundleDescription GetBundle(string name, int experiment) { throw new NotImplementedException("issue 4"); }
		public enum PromoPlatform { IOS }
	}

}

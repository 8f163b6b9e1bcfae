using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// The "Bundles" config (JSON): version, the machines of each "Bundles" experiment variant with
	/// their load type and unlock level, the gifts (named rewards), the high-roller unlocks and the
	/// lobby cards version.
	/// </summary>
	public class BundleConfig
	{
		public BundleConfig(Stream stream)
		{
			ConfigData data = JsonSerializer.Deserialize<ConfigData>(stream);
			LobbyCardsVersion = data.LobbyCardsVersion;
			HighRollerConfigs = data.HighRollerConfigs;
			bundles = data.Bundles;
			gifts = data.Gifts;
		}

		/// <summary>
		/// The "Version" of a Bundles asset, read without loading it.
		/// </summary>
		public static int FindVersionNumber(Stream stream)
		{
			using (JsonDocument document = JsonDocument.Parse(stream))
			{
				return document.RootElement.GetProperty("Version").GetInt32();
			}
		}

		public int LobbyCardsVersion { get; private set; }
		public List<HighRollerConfig> HighRollerConfigs { get; private set; }

		private Dictionary<string, List<BundleDescription>> bundles;
		private Dictionary<string, Resource> gifts;

		/// <summary>
		/// A copy of the named gift's reward, or null when there is no such gift.
		/// </summary>
		public Resource GetGift(string name)
		{
			Resource gift;
			if (!gifts.TryGetValue(name, out gift))
			{
				return null;
			}
			return new Resource() { Name = gift.Name, Count = gift.Count };
		}

		/// <summary>
		/// The machines of an experiment variant; variant 0's when the variant has none of its own.
		/// </summary>
		public List<BundleDescription> GetBundles(int experiment)
		{
			List<BundleDescription> list;
			if (!bundles.TryGetValue(experiment.ToString(), out list))
			{
				list = bundles["0"];
			}
			return list;
		}

		public BundleDescription GetBundle(string name, int experiment)
		{
			return GetBundles(experiment).Find(b => b.Name == name);
		}

		public enum PromoPlatform { IOS }

		private class ConfigData
		{
			public int Version { get; set; }
			public int LobbyCardsVersion { get; set; }
			public Dictionary<string, List<BundleDescription>> Bundles { get; set; }
			public Dictionary<string, Resource> Gifts { get; set; }
			public List<HighRollerConfig> HighRollerConfigs { get; set; }
		}
	}

}

using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// A reward file (JSON) behind a reward/&lt;id&gt; link:
	/// {"Id": "...", "Version": "1", "Message": "...", "Resources": [{"Name": "Credits", "Count": 1000}]}.
	/// Executing it grants its resources to the player, once per Id.
	/// </summary>
	public class UserMod
	{
		public UserMod(Stream stream)
		{
			ModData data = JsonSerializer.Deserialize<ModData>(stream);
			id = data.Id;
			Version = data.Version;
			Message = data.Message;
			resources = data.Resources ?? new List<Resource>();
		}

		public string Version { get; private set; }
		public string Message { get; private set; }

		private string id;
		private List<Resource> resources;

		/// <summary>
		/// Grants the resources and returns true, or returns false when this player already
		/// redeemed the mod.
		/// </summary>
		public bool TryExecuteMod(User user)
		{
			Resource redeemed = user.GetResource("UserMod_" + id);
			if (redeemed.Count >= 1)
			{
				return false;
			}

			redeemed.Count = 1;
			user.UpdateResources(resources);
			return true;
		}

		private class ModData
		{
			public string Id { get; set; }
			public string Version { get; set; }
			public string Message { get; set; }
			public List<Resource> Resources { get; set; }
		}
	}

}

namespace Engine
{
	/// <summary>
	/// One machine of the bundle config: its name, load type ("local" from Resources, "remote"
	/// downloaded from the content server) and the level that unlocks it.
	/// </summary>
	public class BundleDescription
	{
		public string Name { get; set; }
		public string LoadType { get; set; }
		public int Level { get; set; }
	}

}

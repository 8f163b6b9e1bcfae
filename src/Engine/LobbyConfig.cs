namespace Engine
{
	/// <summary>
	/// A downloadable lobby background bundle: file name on the content server and cache version.
	/// </summary>
	public class LobbyConfig
	{
		public string Filename { get; set; }
		public int Version { get; set; }
	}

}

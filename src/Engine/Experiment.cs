namespace Engine
{
	/// <summary>
	/// An experiment override from the remote config. Type "Split" buckets the player into Value
	/// variants using Salt; any other type gives Value itself.
	/// </summary>
	public class Experiment
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public int Value { get; set; }
		public string Salt { get; set; }
	}

}

namespace Engine
{
	/// <summary>
	/// Where a dropped ball landed and what that pocket pays.
	/// </summary>
	public class PachinkoReward
	{
		public int Pocket { get; set; }
		public Resource Reward { get; set; }
	}

}

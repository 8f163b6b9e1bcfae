namespace Engine
{
	/// <summary>
	/// A named amount: Credits, Exp, FreeSpin, Bonus, quest counters and tokens. Every grant and
	/// payout is a list of these.
	/// </summary>
	public class Resource
	{
		public string Name { get; set; }
		public double Count { get; set; }
	}

}

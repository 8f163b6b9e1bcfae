/*
 * Base of every winning kind here: holds the Payout it pays.
 */
namespace Engine
{
	public class Winning
	{
		public Payout Payout { get; set; }
	}

}

/*
 * Holds a single bet amount as a settable double.
 */
namespace Engine
{
	public class Bet
	{
		public double BetAmount { get; set; }
	}

}

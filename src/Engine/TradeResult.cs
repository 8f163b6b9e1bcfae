/*
 * A Winning subclass with no members beyond its inherited Payout.
 */
namespace Engine
{
	public class TradeResult : Winning
	{
	}

}

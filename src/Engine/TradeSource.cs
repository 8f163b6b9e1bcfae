/*
 * A Winning subclass that adds nothing beyond its inherited Payout property.
 */
namespace Engine
{
	public class TradeSource : Winning
	{
	}

}

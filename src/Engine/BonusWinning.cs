/*
 * A Winning whose payout is the given amount of Credits.
 */
namespace Engine
{
	public class BonusWinning : Winning
	{
		public BonusWinning(double amount)
		{
			Payout = new Payout { RewardType = "Credits", Amount = amount };
		}
	}

}

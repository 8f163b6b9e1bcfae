using System.Collections.Generic;

namespace Engine
{
	public class Spin
	{
		public double BetAmount { get; set; }
		public SpinResult Result { get; set; }

		/// <summary>
		/// Every resource the spin won, each winning scaled by the bet (a line by its multiplier
		/// too); a bonus winning carries its amount as it stands.
		/// </summary>
		public List<Resource> AllWinnings()
		{
			List<Resource> winnings = new List<Resource>();
			foreach (Winning w in Result.Winnings)
			{
				if (w is BonusWinning)
				{
					winnings.Add(new Resource { Name = w.Payout.RewardType, Count = w.Payout.Amount });
				}
				else
				{
					winnings.Add(w.Payout.GetScaledPayout(BetAmount, null, w is WinningLine ? (w as WinningLine).Multiplier : 1));
				}
			}
			return winnings;
		}
	}

}

namespace Engine
{
	public class Payout
	{
		public string RewardType { get; set; }
		public Symbol Symbol { get; set; }
		public int Count { get; set; }
		public double Amount { get; set; }
		// "Line", "Scatter" or "Independant" (see SlotConfig).
		internal string Kind = "Line";
		// Paylines of the machine: credits and experience are multiples of the line bet.
		internal int LineCount = 1;

		/// <summary>
		/// Credits and experience are Amount times the line bet (the bet spread over the paylines)
		/// times the multiplier: 5 on a 100 bet over 10 lines pays 50. Other rewards (free spins,
		/// bonus, resources) are Amount as it stands.
		/// </summary>
		public Resource GetScaledPayout(double betAmount, User user, double multiplier = 1)
		{
			double count = Amount;
			if (RewardType == "Credits" || RewardType == "Exp")
			{
				count = Amount * betAmount / LineCount * multiplier;
			}
			return new Resource { Name = RewardType, Count = count };
		}
	}

}

using System;

namespace Engine
{
	public class DealNoDealBonusMachine : BonusMachine
	{
		public DealNoDealBonusMachine(DealNoDealConfig config)
		{
			Config = config;
		}

		public DealNoDealConfig Config { get; private set; }

		public double MinOffer(double betAmount)
		{
			return Config.MinMultiplier * betAmount;
		}

		public double MaxOffer(double betAmount)
		{
			return Config.MaxMultiplier * betAmount;
		}

		/// <summary>
		/// A whole number of credits drawn evenly between the min and max offer.
		/// </summary>
		public double GetNextOffer(double betAmount)
		{
			double min = MinOffer(betAmount);
			return Math.Round(min + UnityEngine.Random.value * (MaxOffer(betAmount) - min));
		}
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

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

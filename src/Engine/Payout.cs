using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Payout
	{
		public string RewardType { get; set; }
		public Symbol Symbol { get; set; }
		public int Count { get; set; }
		public double Amount { get; set; }
		public Resource GetScaledPayout(double betAmount, User user, double multiplier = 1) { throw new NotImplementedException("issue 5"); }
	}

}

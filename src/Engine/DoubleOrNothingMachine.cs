using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class DoubleOrNothingMachine : BonusMachine
	{
		public DoubleOrNothingCard Double(DoubleOrNothingData data, DoubleOrNothingColor selection, double currentWinnings, double betAmount, bool firstBet, int experiment, out double winnings) { throw new NotImplementedException("issue 7"); }
		public DoubleOrNothingCard Quad(DoubleOrNothingData data, DoubleOrNothingCard selection, double currentWinnings, double betAmount, bool firstBet, int experiment, out double winnings) { throw new NotImplementedException("issue 7"); }
	}

}

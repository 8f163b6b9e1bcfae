using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class DealNoDealBonusMachine : BonusMachine
	{
		public DealNoDealBonusMachine(DealNoDealConfig config) { }
		public DealNoDealConfig Config { get; set; }
		public double MinOffer(double betAmount) { throw new NotImplementedException("issue 7"); }
		public double MaxOffer(double betAmount) { throw new NotImplementedException("issue 7"); }
		public double GetNextOffer(double betAmount) { throw new NotImplementedException("issue 7"); }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class HiLoBonusMachine : BonusMachine
	{
		public HiLoConfig Config { get; set; }
		public List<double> GetRewards(double betAmount) { throw new NotImplementedException("issue 7"); }
		public int GetTotalPicks() { throw new NotImplementedException("issue 7"); }
		public bool GetNextValue(int currentValue, HiLoChoice choice, HiLoNextFilter filter, out int nextValue) { throw new NotImplementedException("issue 7"); }
		public double GetReward(int step, double betAmount) { throw new NotImplementedException("issue 7"); }
	}

}

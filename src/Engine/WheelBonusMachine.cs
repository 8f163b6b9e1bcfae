using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class WheelBonusMachine : BonusMachine
	{
		public Queue<WheelResult> GetResults(double betAmount) { throw new NotImplementedException("issue 7"); }
		public List<WheelPosition> GetPositions() { throw new NotImplementedException("issue 7"); }
	}

}

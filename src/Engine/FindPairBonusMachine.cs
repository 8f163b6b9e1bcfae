using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class FindPairBonusMachine : BonusMachine
	{
		public FindPairBonusMachine(FindPairConfig config) { }
		public Queue<GraphicAndResource> BuildWinnings(double betAmount, out Queue<GraphicAndResource> nonWinnings) { throw new NotImplementedException("issue 7"); }
	}

}

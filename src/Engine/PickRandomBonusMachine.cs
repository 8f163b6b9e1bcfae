using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class PickRandomBonusMachine : BonusMachine
	{
		public Queue<Resource> BuildWinnings(double betAmount, out Queue<Resource> prepickedWinnings) { throw new NotImplementedException("issue 7"); }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Spin
	{
		public double BetAmount { get; set; }
		public SpinResult Result { get; set; }
		public List<Resource> AllWinnings() { throw new NotImplementedException("issue 5"); }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class PachinkoBonusMachine : BonusMachine
	{
		public int GetBallCount() { throw new NotImplementedException("issue 7"); }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class HighRollerConfig
	{
		public string Id { get; set; }
		public double CreditAmount { get; set; }
		public string GetUnlockKey() { throw new NotImplementedException("issue 4"); }
	}

}

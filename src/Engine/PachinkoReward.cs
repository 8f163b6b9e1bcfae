using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	/// <summary>
	/// Where a dropped ball landed and what that pocket pays.
	/// </summary>
	public class PachinkoReward
	{
		public int Pocket { get; set; }
		public Resource Reward { get; set; }
	}

}

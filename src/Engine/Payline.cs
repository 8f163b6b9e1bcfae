using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Payline
	{
		public MachineMask Mask { get; set; }
		// The row the line crosses on each reel.
		internal List<int> Rows;
	}

}

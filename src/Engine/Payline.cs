using System.Collections.Generic;

namespace Engine
{
	public class Payline
	{
		public MachineMask Mask { get; set; }
		// The row the line crosses on each reel.
		internal List<int> Rows;
	}

}

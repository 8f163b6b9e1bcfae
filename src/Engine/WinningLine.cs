/*
 * A Winning on a payline, with its positioned symbols and a multiplier.
 */
using System.Collections.Generic;

namespace Engine
{
	public class WinningLine : Winning
	{
		public Payline Payline { get; set; }
		public List<SymbolWithPosition> Symbols { get; set; }
		public double Multiplier { get; set; }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class WinningLine : Winning
	{
		public Payline Payline { get; set; }
		public List<SymbolWithPosition> Symbols { get; set; }
		public double Multiplier { get; set; }
	}

}

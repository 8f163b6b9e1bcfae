using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class SymbolWithPosition
	{
		public int x;
		public int y;
		public Symbol Symbol { get; set; }
	}

}

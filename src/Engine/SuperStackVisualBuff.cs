using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class SuperStackVisualBuff : Buff
	{
		public int ReelIndex { get; set; }
		public Symbol StackedSymbol { get; set; }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class MeltingStickySymbolBuff : StickySymbolBuff
	{
		public int TurnsRemaining { get; set; }
		public int TotalTurns { get; set; }
	}

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class WinningIndependantScatter : Winning
	{
		public Point2 Pos { get; set; }
		public bool DoubleExpAdded { get; set; }
	}

}

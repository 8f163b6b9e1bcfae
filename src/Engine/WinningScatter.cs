using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class WinningScatter : Winning
	{
		public List<Point2> Matches { get; set; }
	}

}

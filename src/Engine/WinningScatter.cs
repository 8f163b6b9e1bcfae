/*
 * A Winning that lists the grid points of its matching symbols.
 */
using System.Collections.Generic;

namespace Engine
{
	public class WinningScatter : Winning
	{
		public List<Point2> Matches { get; set; }
	}

}

/*
 * A Winning at one grid position, with a DoubleExpAdded flag.
 */
namespace Engine
{
	public class WinningIndependantScatter : Winning
	{
		public Point2 Pos { get; set; }
		public bool DoubleExpAdded { get; set; }
	}

}

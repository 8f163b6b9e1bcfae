/*
 * A symbol with integer grid coordinates held in fields x and y.
 */
namespace Engine
{
	public class SymbolWithPosition
	{
		public int x;
		public int y;
		public Symbol Symbol { get; set; }
	}

}

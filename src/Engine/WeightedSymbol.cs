/*
 * A strip entry; SlotConfig sets only Symbol, leaving both counts zero.
 */
namespace Engine
{
	public class WeightedSymbol
	{
		public Symbol Symbol { get; set; }
		public int SubPiecePosition { get; set; }
		public int TotalPieces { get; set; }
	}

}

/*
 * A StickySymbolBuff that adds remaining and total turn counts.
 */
namespace Engine
{
	public class MeltingStickySymbolBuff : StickySymbolBuff
	{
		public int TurnsRemaining { get; set; }
		public int TotalTurns { get; set; }
	}

}

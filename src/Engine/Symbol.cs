namespace Engine
{
	public class Symbol
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public string ArtAsset { get; set; }
		public string HitSound { get; set; }
		public string MatchSound { get; set; }
		public string MatchAnimation { get; set; }
		public string MatchAnimationType { get; set; }
		// The symbol's landings in the current spin; SlotConfig.ResetSymbolHitCounts clears it before
		// the reels stop. Nothing in the game counts or reads it yet.
		internal int HitCount;

		public bool IsWild()
		{
			return Type == "Wild" || Type == "HiddenWild";
		}
	}

}

using System.Collections.Generic;

namespace Engine
{
	/// <summary>
	/// The last cards drawn in the gamble, oldest first, kept with the player.
	/// </summary>
	public class DoubleOrNothingData
	{
		public List<DoubleOrNothingCard> History { get; set; } = new List<DoubleOrNothingCard>();
	}

}

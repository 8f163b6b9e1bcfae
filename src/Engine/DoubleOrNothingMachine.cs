namespace Engine
{
	/// <summary>
	/// Draws one card per bet: the right colour doubles the winnings, the right suit quadruples
	/// them, anything else leaves 0.
	/// </summary>
	public class DoubleOrNothingMachine : BonusMachine
	{
		/// <summary>
		/// As many cards as the view's history row shows.
		/// </summary>
		const int HistoryLength = 6;

		static readonly DoubleOrNothingCard[] Cards = { DoubleOrNothingCard.Club, DoubleOrNothingCard.Diamond, DoubleOrNothingCard.Heart, DoubleOrNothingCard.Spade };

		public DoubleOrNothingCard Double(DoubleOrNothingData data, DoubleOrNothingColor selection, double currentWinnings, double betAmount, bool firstBet, int experiment, out double winnings)
		{
			DoubleOrNothingCard card = Draw(data);
			DoubleOrNothingColor color = (card == DoubleOrNothingCard.Club || card == DoubleOrNothingCard.Spade) ? DoubleOrNothingColor.Black : DoubleOrNothingColor.Red;
			winnings = color == selection ? currentWinnings * 2 : 0;
			return card;
		}

		public DoubleOrNothingCard Quad(DoubleOrNothingData data, DoubleOrNothingCard selection, double currentWinnings, double betAmount, bool firstBet, int experiment, out double winnings)
		{
			DoubleOrNothingCard card = Draw(data);
			winnings = card == selection ? currentWinnings * 4 : 0;
			return card;
		}

		DoubleOrNothingCard Draw(DoubleOrNothingData data)
		{
			DoubleOrNothingCard card = Cards[UnityEngine.Random.Range(0, Cards.Length)];
			data.History.Add(card);
			while (data.History.Count > HistoryLength)
				data.History.RemoveAt(0);
			return card;
		}
	}

}

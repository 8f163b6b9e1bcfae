/*
 * The four card suits, Club through Spade, valued 0 to 3.
 */
namespace Engine
{
	public enum CardSuit { Club, Diamond, Heart, Spade }

}

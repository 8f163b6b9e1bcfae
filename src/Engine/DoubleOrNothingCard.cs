/*
 * Suit choices with None first, so the default value is None.
 */
namespace Engine
{
	public enum DoubleOrNothingCard { None, Club, Diamond, Heart, Spade }

}

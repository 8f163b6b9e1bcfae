/*
 * Colour choices with None first, so an unset value is None.
 */
namespace Engine
{
	public enum DoubleOrNothingColor { None, Black, Red }

}

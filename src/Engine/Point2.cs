/*
 * A mutable pair of float coordinates, x and y, as fields.
 */
namespace Engine
{
	public class Point2
	{
		public float x;
		public float y;
	}

}

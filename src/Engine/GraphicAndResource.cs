/*
 * A Resource that also carries a Graphic string alongside it.
 */
namespace Engine
{
	public class GraphicAndResource : Resource
	{
		public string Graphic { get; set; }
	}

}

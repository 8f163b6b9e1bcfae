/*
 * Extends the global-namespace Achievement type with a string Id.
 */
namespace Engine.Config
{
	public class Achievement : global::Achievement
	{
		public string Id { get; set; }
	}

}

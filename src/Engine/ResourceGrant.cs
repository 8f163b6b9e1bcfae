/*
 * A Winning subclass that adds no members of its own.
 */
namespace Engine
{
	public class ResourceGrant : Winning
	{
	}

}

/*
 * Three choices, Equal, Higher and Lower; Equal is the default.
 */
namespace Engine
{
	public enum HiLoChoice { Equal, Higher, Lower }

}

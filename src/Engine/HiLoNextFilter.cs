/*
 * Four filter states, None first so it is the default.
 */
namespace Engine
{
	public enum HiLoNextFilter { None, Normal, FinalTwo, Final }

}

/*
 * A list of booleans; SlotConfig marks only the payline's row true.
 */
using System.Collections.Generic;

namespace Engine
{
	public class ReelMask : List<bool>
	{
	}

}

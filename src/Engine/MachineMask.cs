/*
 * A list of ReelMask entries; SlotConfig builds one per payline.
 */
using System.Collections.Generic;

namespace Engine
{
	public class MachineMask : List<ReelMask>
	{
	}

}

using System.Collections.Generic;
using Engine;

/// <summary>
/// A reward handed to the player by the IncentiveManager (install gift, daily bonus).
/// </summary>
public class Incentive
{
	public List<Resource> Reward { get; set; }
}

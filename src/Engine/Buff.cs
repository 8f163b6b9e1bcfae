namespace Engine
{
	public class Buff
	{
		// The machine and bet resource (slot) the buff applies to.
		internal string MachineName;
		internal string BetResource;
	}

	/// <summary>
	/// Multiplies the line wins of a machine's free spins (picked by
	/// BuffManager.BuildBuffForMultiplierFreespins).
	/// </summary>
	internal class MultiplierBuff : Buff
	{
		internal double Multiplier;
	}

}

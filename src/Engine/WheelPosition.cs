namespace Engine
{
	/// <summary>
	/// A segment of the wheel: pays Multiplier times the bet, stopped on with a chance in
	/// proportion to Weight.
	/// </summary>
	public class WheelPosition
	{
		public double Multiplier { get; set; }
		public double Weight { get; set; }
	}

}

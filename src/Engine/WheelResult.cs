namespace Engine
{
	/// <summary>
	/// One spin of the wheel: the index of the segment it stops on and its multiplier of the bet.
	/// </summary>
	public class WheelResult
	{
		public int Position { get; set; }
		public double Winning { get; set; }
	}

}

/// <summary>
/// Player choice sent from the view. None in a field means no selection of that kind.
/// </summary>
public class DoubleOrNothingAction
{
	public Engine.DoubleOrNothingCard QuadSelection;
	public Engine.DoubleOrNothingColor DoubleSelection;
	//turn on to bypass the rest and go to result
	public bool TakeWinnings;
}

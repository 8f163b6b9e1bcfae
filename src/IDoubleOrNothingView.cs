/// <summary>
/// Empty interface; implementing it requires no members at all.
/// </summary>
public interface IDoubleOrNothingView
{
}


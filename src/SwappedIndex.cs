/// <summary>
/// Pairs a source index with a target index, as int fields.
/// </summary>
public class SwappedIndex
{
	public int Source;
	public int Target;
}


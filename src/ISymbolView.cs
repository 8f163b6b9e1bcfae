/// <summary>
/// Empty marker interface that declares no members to implement.
/// </summary>
public interface ISymbolView
{
}


/// <summary>
/// Empty configuration class with no members or settings at all.
/// </summary>
public class ParseConfig
{
}


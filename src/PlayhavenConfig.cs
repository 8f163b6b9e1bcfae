/// <summary>
/// Another empty configuration class that holds no settings at all.
/// </summary>
public class PlayhavenConfig
{
}


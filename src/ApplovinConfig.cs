/// <summary>
/// Empty class with no members, so it holds no settings.
/// </summary>
public class ApplovinConfig
{
}


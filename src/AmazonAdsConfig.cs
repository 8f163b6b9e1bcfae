/// <summary>
/// Empty class with no members, so it carries no settings.
/// </summary>
public class AmazonAdsConfig
{
}


/// <summary>
/// Holds a single Url string setting and nothing else at all.
/// </summary>
public class RateAppConfig
{
	public string Url { get; set; }
}


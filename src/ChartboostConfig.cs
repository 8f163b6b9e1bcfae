/// <summary>
/// Empty configuration class that declares no members or settings.
/// </summary>
public class ChartboostConfig
{
}


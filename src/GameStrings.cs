/// <summary>
/// Texts shown to the player by the rate-the-app dialogs.
/// </summary>
public class GameStrings
{
	public static string RateAppDialogText = "Enjoying the game? Would you take a moment to rate it?";
	public static string RateAppFeedbackText = "Sorry to hear that! Tell us how we can make the game better for you.";
	public static string RateAppRequestText1 = "Thank you!";
	public static string RateAppRequestText2 = "Would you rate us in the store? It really helps!";
}

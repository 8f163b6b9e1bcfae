/// <summary>
/// Four transition effects; Flip is first and the default value.
/// </summary>
public enum TransitionType { Flip, FlashWhite, FlashWhiteFast, FadeBlack }


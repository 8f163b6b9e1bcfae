/// <summary>
/// Six win tiers, Not first (value 0) through DoubleExp.
/// </summary>
public enum BigWinType { Not, FiveOfAKind, BigWin, MegaWin, EpicWin, DoubleExp }


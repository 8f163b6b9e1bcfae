/// <summary>
/// Five trigger moments for bonus, free spin and achievement events.
/// </summary>
public enum TriggerPoint { StartBonusEntrance, StartBonusExit, StartFreeSpinEntrance, StartFreeSpinExit, AchievementComplete }


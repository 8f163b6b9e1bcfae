/// <summary>
/// Four transition destinations; MainSlot is first and the default value.
/// </summary>
public enum TransitionTarget { MainSlot, FreeSpinSlot, Bonus, Double }


/// <summary>
/// Five focus levels with None first, so an unset value is None.
/// </summary>
public enum FocusLevel { None, Bright, Animation, Flash, FlashAnimation }


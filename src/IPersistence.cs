using System;
using Engine;

/// <summary>
/// A place the player is saved to and loaded from. LoadUser hands over null when there is no
/// saved player.
/// </summary>
public interface IPersistence
{
	void SaveUser(User user, Action onComplete);
	void LoadUser(Action<User> onLoaded);
}

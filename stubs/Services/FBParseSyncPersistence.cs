// Stand-in for the Parse cloud save behind FBParseSyncPersistence: there is no remote user.
using System;
using UnityEngine;
using Engine;

public class FBParseSyncPersistence : IPersistence
{
	public void SaveUser(User user, Action onComplete)
	{
		Debug.Log("Parse: no remote user, nothing saved");
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Answers null: no remote user, so UserManager keeps its own persistence.
	/// </summary>
	public void LoadUser(Action<User> onLoaded)
	{
		onLoaded(null);
	}
}

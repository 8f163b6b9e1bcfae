using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public interface IPersistence
{
	void SaveUser(User user, Action onComplete);
	void LoadUser(Action<User> onLoaded);
}


// Stand-in for the outside service behind FBParseSyncPersistence (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FBParseSyncPersistence : IPersistence
{
	public void SaveUser(User user, Action onComplete) { throw new NotImplementedException("issue 9"); }
	public void LoadUser(Action<User> onLoaded) { throw new NotImplementedException("issue 9"); }
}


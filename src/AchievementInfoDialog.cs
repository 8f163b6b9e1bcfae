using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class AchievementInfoDialog : MonoBehaviour
{
	public event Action OnClose;
	public void Build(Engine.Config.Achievement achievement, User user) { throw new NotImplementedException("issue 6"); }
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class AchievementDialog : MonoBehaviour
{
	public tk2dUIItem LobbyButton;
	public tk2dUIItem RulesButton;
	public tk2dUIItem PlayButton;
	public event Action<Engine.Config.Achievement> OnInfoClick;
	public event Action OnLockedClick;
	public void Build(User user, GameConfig config) { throw new NotImplementedException("issue 6"); }
	public void ShowLockedDialog(string text) { throw new NotImplementedException("issue 6"); }
	public void HideLockedDialog() { throw new NotImplementedException("issue 6"); }
}


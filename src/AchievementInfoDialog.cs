using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Engine;

/// <summary>
/// Popup with one high-roller achievement: its open quest and progress, or that it is complete.
/// Its close button hides it and raises OnClose.
/// </summary>
public class AchievementInfoDialog : MonoBehaviour
{
	public event Action OnClose;

	void Start()
	{
		GetComponentInChildren<tk2dUIItem>().OnClick += Close;
	}

	public void Build(Engine.Config.Achievement achievement, User user)
	{
		tk2dTextMesh text = GetComponentInChildren<tk2dTextMesh>();
		Quest quest = achievement.CurrentQuest(user);
		if (achievement.IsComplete(user) || quest == null)
			text.text = achievement.Set + "\nComplete!";
		else
			text.text = achievement.Set + "\n" + quest.Title + "\n" + quest.Description + "\n" + user.GetResource(quest.TrackedResource).Count + " / " + quest.ResourceTarget;
		text.Commit();
	}

	void Close()
	{
		gameObject.SetActive(false);
		if (OnClose != null)
			OnClose();
	}
}

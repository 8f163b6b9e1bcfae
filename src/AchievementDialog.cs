using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Engine;

/// <summary>
/// The high-roller achievements screen: lists the player's high-roller achievements (the quest
/// chains that are Engine.Config.Achievement), with lobby, rules and play buttons. Choosing an
/// entry raises OnInfoClick for an open or completed achievement, or OnLockedClick for one that
/// waits on an earlier one; the locked popup shows a text until hidden.
/// </summary>
public class AchievementDialog : MonoBehaviour
{
	public tk2dUIItem LobbyButton;
	public tk2dUIItem RulesButton;
	public tk2dUIItem PlayButton;
	public tk2dUIItem[] EntryButtons;
	public tk2dTextMesh ListText;
	public GameObject LockedDialog;
	public tk2dTextMesh LockedText;

	public event Action<Engine.Config.Achievement> OnInfoClick;
	public event Action OnLockedClick;

	List<Engine.Config.Achievement> achievements = new List<Engine.Config.Achievement>();
	User user;

	void Start()
	{
		for (int i = 0; i < EntryButtons.Length; i++)
		{
			int index = i;
			EntryButtons[i].OnClick += () => SelectEntry(index);
		}
	}

	public void Build(User user, GameConfig config)
	{
		this.user = user;
		achievements = UserManager.Instance.Achievements.OfType<Engine.Config.Achievement>().ToList();

		string list = "";
		for (int i = 0; i < achievements.Count; i++)
			list += (i + 1) + ". " + achievements[i].Set + (achievements[i].IsComplete(user) ? " - complete" : IsLocked(i) ? " - locked" : " - open") + "\n";
		ListText.text = list;
		ListText.Commit();
	}

	// Achievements open one after another: one is locked while an earlier one is not complete.
	bool IsLocked(int index)
	{
		return achievements.Take(index).Any(a => !a.IsComplete(user));
	}

	// Entry button i stands for the i-th listed achievement.
	void SelectEntry(int index)
	{
		if (index >= achievements.Count)
			return;
		if (IsLocked(index))
		{
			if (OnLockedClick != null)
				OnLockedClick();
		}
		else if (OnInfoClick != null)
		{
			OnInfoClick(achievements[index]);
		}
	}

	public void ShowLockedDialog(string text)
	{
		LockedText.text = text;
		LockedText.Commit();
		LockedDialog.SetActive(true);
	}

	public void HideLockedDialog()
	{
		LockedDialog.SetActive(false);
	}
}

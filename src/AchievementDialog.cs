using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// The high-roller achievements screen: lists the achievements of the high-roller machine's config
/// by tier (Set), with lobby, rules and play buttons. Choosing an entry raises OnInfoClick for an
/// open or completed achievement, or OnLockedClick for one whose earlier tier is not complete;
/// the locked popup shows a text until hidden.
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

	SlotConfig slot;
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
		slot = ((GameLogic)FindObjectOfType(typeof(GameLogic))).CurrentSlotMachine.Config;
		achievements = slot.Achievements;

		string list = "";
		for (int i = 0; i < achievements.Count; i++)
			list += (i + 1) + ". " + achievements[i].Set + " " + achievements[i].SubQuests[0].Title + (achievements[i].IsComplete(user) ? " - complete" : slot.IsLocked(user, achievements[i]) ? " - locked" : " - open") + "\n";
		ListText.text = list;
		ListText.Commit();
	}

	// Entry button i stands for the i-th listed achievement.
	void SelectEntry(int index)
	{
		if (index >= achievements.Count)
			return;
		if (slot.IsLocked(user, achievements[index]))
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

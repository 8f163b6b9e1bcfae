using System;
using UnityEngine;
using Engine;

/// <summary>
/// Popup with one high-roller achievement, drawn by a QuestBar (its open quest and progress, or
/// complete). The close button hides it and raises OnClose once.
/// </summary>
public class AchievementInfoDialog : MonoBehaviour
{
	public QuestBar Bar;
	public tk2dUIItem CloseButton;

	public event Action OnClose;

	void Start()
	{
		CloseButton.OnClick += Close;
	}

	// The bar reads the current player itself.
	public void Build(Engine.Config.Achievement achievement, User user)
	{
		Bar.Init(achievement);
	}

	// Each showing adds its own handler (SlotMachineView), so a close runs and drops them.
	void Close()
	{
		gameObject.SetActive(false);
		Action close = OnClose;
		OnClose = null;
		if (close != null)
			close();
	}
}

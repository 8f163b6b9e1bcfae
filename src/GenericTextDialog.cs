using UnityEngine;
using System;

/// <summary>
/// Message box with an optional action button. Callbacks are cleared after each dismissal.
/// </summary>
public class GenericTextDialog : MonoBehaviour {

	public tk2dTextMesh BodyText;
	
	public tk2dUIItem CloseButton;
	public tk2dUIItem ActionButton;
	
	public Action OnClose;
	public Action OnAction;
	
	private Action ClickAction = null;
	
	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_Click;
		ActionButton.OnClick += ActionButton_Click;
	}
	
	public void Show(string text, System.Action onAction) {
		gameObject.SetActive(true);

		BodyText.text = text;

		bool useAction = onAction != null;
		ActionButton.gameObject.SetActive(useAction);
		
		Vector3 pos = CloseButton.transform.localPosition;

		if(useAction) {
			// Uses += so that, before any dismissal, a second Show stacks both actions on one
			// click.
			this.ClickAction += onAction;	
			// Shifts the close button left to make room beside the action button, and recentres it
			// when the action button is alone hidden.
			pos.x = -85;
		}
		else {
			pos.x = -5;
		}
		
		CloseButton.transform.localPosition = pos;
		
		BodyText.Commit();
	}
	
	private void CloseButton_Click() {
		Trigger(null, false);
	}
	
	private void ActionButton_Click() {
		Trigger(this.ClickAction, true);
	}
	
	/// <summary>
	/// Hides the dialog and clears its callbacks before invoking them, so a callback may call Show
	/// again. OnAction is never cleared here, so it persists across shows.
	/// </summary>
	private void Trigger(Action action, bool actionClick) {
		gameObject.SetActive(false);
		Action close = OnClose;
		OnClose = null;
		ClickAction = null;
		
		if(action != null) {
			action.Invoke();
		}
		if(!actionClick) {
			if(close != null) close.Invoke();
		} else {
			if(OnAction != null) OnAction.Invoke();
		}
	}
}

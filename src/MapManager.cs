/*
 * Shows at most one action button at a time, each paired by index with a map button. Clicking a
 * map button hides every action button, and pops its own one in if it was hidden before. If it was
 * already showing, it stays hidden. The first action button is shown at start, so ActionButtons
 * must be non-empty and at least as long as MapButtons.
 */
using UnityEngine;

public class MapManager : MonoBehaviour {

	public MapButton[] ActionButtons;
	public MapButton[] MapButtons;

	public SlotMachineView[] SlotMachines;
	
	// Use this for initialization
	void Start () {

		for (int i = 0; i < ActionButtons.Length; i++) {
			var button = ActionButtons[i];
			// The index is copied on each pass so every handler keeps its own value instead of
			// sharing the loop variable.
			int index = i;
			button.Clicked += (s, e) => {
				if (SlotMachines.Length > index) {
				}
			};
		}

		HideAllButtons();
		ShowButton(0);


		for (int i = 0; i < MapButtons.Length; i++) {
			var button = MapButtons[i];	
			int index = i;
			button.Clicked += (s, e) => {
				bool oldState = ActionButtons[index].gameObject.activeSelf;
				HideAllButtons();
				if(!oldState) {
					ShowButton(index);
				}
				else {
					ActionButtons[index].gameObject.SetActive(!oldState);
				}
			};
		}
	}

	void HideAllButtons() {
		for(int i = 0; i < ActionButtons.Length; i++) {
			var button = ActionButtons[i];
			button.gameObject.SetActive(false);
		}
	}

	void ShowButton(int index) {
		ActionButtons[index].gameObject.SetActive(true);
		// The button starts at 0.3 scale and tweens to full size over 0.5 seconds with an
		// overshooting ease.
		ActionButtons[index].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		Holoville.HOTween.HOTween.To(ActionButtons[index].transform, 0.5f, new Holoville.HOTween.TweenParms()
		    .Prop("localScale", new Vector3(1, 1, 1), false)
		    .Ease(Holoville.HOTween.EaseType.EaseOutBack));

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

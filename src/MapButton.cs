using UnityEngine;
using System;

public class MapButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public event EventHandler Clicked;
	/// <summary>
	/// Lets other scripts fire Clicked. It does nothing when no handler is subscribed.
	/// </summary>
	public void RaiseClicked () {
		if (Clicked != null) Clicked(this, EventArgs.Empty);
	}
}

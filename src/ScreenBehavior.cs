using System.IO;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Base of every screen GameLogic switches between (main slot, free-spin slot, bonus views,
/// double-or-nothing). The screen owns its state machine; ScreenType is the message the
/// background receives when the screen is shown.
/// </summary>
public class ScreenBehavior : MonoBehaviour
{
	public ScreenStateMachine StateMachine { get; set; }
	public string ScreenType;

	public ScreenStateMachine GetStateMachine()
	{
		return StateMachine;
	}

	/// <summary>
	/// The named config of the machine being played: from its downloaded bundle, else from
	/// Resources.
	/// </summary>
	protected static Stream LoadConfig(string name)
	{
		TextAsset config;
		if (SlotLoader.LatestLoader != null)
			config = SlotLoader.LatestLoader.Bundle.Load(name) as TextAsset;
		else
			config = Resources.Load(name) as TextAsset;
		return new MemoryStream(config.bytes);
	}

	protected static void ShowText(tk2dTextMesh mesh, string text)
	{
		mesh.text = text;
		mesh.Commit();
	}

	/// <summary>
	/// Shakes the UI camera around the origin for 0.4 s, each jolt weaker than the last; 0 asks
	/// for the default strength. The jolts are tweens on the camera, so GameLogic.Transition's
	/// HOTween.Kill on the camera stops them.
	/// </summary>
	public void Shake(float amount)
	{
		if (amount <= 0)
			amount = 20f;

		Transform cam = ((UILogic)FindObjectOfType(typeof(UILogic))).Camera.transform;
		HOTween.Kill(cam);
		for (int i = 0; i < 8; i++)
		{
			Vector3 jolt = i == 7 ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-amount, amount), UnityEngine.Random.Range(-amount, amount), 0f);
			HOTween.To(cam, 0.05f, new TweenParms().Prop("position", jolt).Delay(i * 0.05f));
			amount *= 0.75f;
		}
	}
}

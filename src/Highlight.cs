using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Pulsing box over a cell or a whole reel. Origin is the box's top-left corner in the parent's
/// space and Box its size (a negative height grows downward), applied as the scale of the art.
/// </summary>
public class Highlight : MonoBehaviour
{
	public Vector3 Origin { get; set; }
	public Vector2 Box { get; set; }

	Tweener pulse;
	Color color;

	public void Play()
	{
		Stop();
		transform.localPosition = Origin;
		transform.localScale = new Vector3(Box.x, Box.y, 1f);

		tk2dBaseSprite sprite = GetComponentInChildren<tk2dBaseSprite>();
		if (sprite != null)
		{
			color = sprite.color;
			pulse = HOTween.To(sprite, 0.4f, new TweenParms().Prop("color", new Color(1, 1, 1, 0.3f)).Loops(-1));
			pulse.loopType = LoopType.Yoyo;
		}
	}

	public void Stop()
	{
		if (pulse == null)
			return;

		pulse.Kill();
		pulse = null;
		GetComponentInChildren<tk2dBaseSprite>().color = color;
	}
}

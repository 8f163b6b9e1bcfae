using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// "+N Credits" text that rises from a point, then is destroyed. SmallMode shows it at half size.
/// </summary>
public class FlyupText : MonoBehaviour
{
	public bool SmallMode;
	public tk2dTextMesh Text;

	public void Fire(string text, Vector3 position)
	{
		Text.text = text;
		Text.Commit();

		transform.position = position;
		if (SmallMode)
			transform.localScale = transform.localScale * 0.5f;

		HOTween.To(transform, 1.5f, new TweenParms().Prop("position", position + new Vector3(0f, 100f, 0f)).Ease(EaseType.EaseOutQuad).OnComplete(() => Destroy(gameObject)));
	}
}

using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Effect that flies to a cell in the 1.5 s before the cell's symbol is swapped, then goes away.
/// </summary>
public class SwapAnimationDoober : MonoBehaviour
{
	public void SetTarget(Vector3 target)
	{
		HOTween.To(transform, 1.5f, new TweenParms().Prop("position", target).Ease(EaseType.EaseInQuad).OnComplete(() => Destroy(gameObject)));
	}
}

using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// One flying pickup: thrown to a random point of the spread, then flown to the target, where it
/// raises OnDie and is destroyed.
/// </summary>
public class Doober : MonoBehaviour
{
	public event Action OnDie;

	public void UseTarget(GameObject target, Rect spread)
	{
		Vector3 thrown = transform.position + new Vector3(UnityEngine.Random.Range(spread.x, spread.x + spread.width), UnityEngine.Random.Range(spread.y, spread.y + spread.height), 0f);

		Sequence flight = new Sequence();
		flight.Append(HOTween.To(transform, 0.3f, new TweenParms().Prop("position", thrown).Ease(EaseType.EaseOutQuad)));
		flight.Append(HOTween.To(transform, 0.6f, new TweenParms().Prop("position", target.transform.position).Ease(EaseType.EaseInQuad)));
		flight.AppendCallback(Die);
		flight.Play();
	}

	void Die()
	{
		if (OnDie != null)
			OnDie();
		Destroy(gameObject);
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Engine;

/// <summary>
/// "+N Credits" text that rises from a point, then is destroyed. SmallMode shows it at half size.
/// </summary>
public class FlyupText : MonoBehaviour
{
	public bool SmallMode;

	public void Fire(string text, Vector3 position)
	{
		tk2dTextMesh mesh = GetComponentInChildren<tk2dTextMesh>();
		mesh.text = text;
		mesh.Commit();

		transform.position = position;
		if (SmallMode)
			transform.localScale = transform.localScale * 0.5f;

		HOTween.To(transform, 1.5f, new TweenParms().Prop("position", position + new Vector3(0f, 100f, 0f)).Ease(EaseType.EaseOutQuad).OnComplete(() => Destroy(gameObject)));
	}
}

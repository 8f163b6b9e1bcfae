using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The win banner (big, mega, epic, five of a kind, double experience). It pops in, and on the hit
/// shakes the screen and plays its music (except the double-experience banner), then hides after
/// the given time.
/// </summary>
public class BigWin : MonoBehaviour
{
	public tk2dTextMesh Title;

	public event Action OnShakeScreen;
	public event Action<float> OnMusicPlayed;

	static readonly Dictionary<BigWinType, string> Titles = new Dictionary<BigWinType, string> {
		{ BigWinType.Not, "" },
		{ BigWinType.FiveOfAKind, "Five of a Kind!" },
		{ BigWinType.BigWin, "Big Win!" },
		{ BigWinType.MegaWin, "Mega Win!" },
		{ BigWinType.EpicWin, "Epic Win!" },
		{ BigWinType.DoubleExp, "Double Experience!" },
	};

	Sequence banner;
	Vector3 scale = Vector3.one;

	void Awake()
	{
		scale = transform.localScale;
	}

	public void FireBigWin(float time, BigWinType type, Action actionOnHit)
	{
		if (banner != null)
			banner.Kill();

		Title.text = Titles[type];
		Title.Commit();

		transform.localScale = Vector3.zero;
		banner = new Sequence();
		banner.Append(HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseOutBack)));
		banner.AppendCallback(() => Hit(type, actionOnHit));
		banner.AppendInterval(Math.Max(0f, time - 0.3f));
		banner.AppendCallback(() => gameObject.SetActive(false));
		banner.Play();
	}

	void Hit(BigWinType type, Action actionOnHit)
	{
		if (actionOnHit != null)
			actionOnHit();

		if (type == BigWinType.DoubleExp)
			return;

		if (OnShakeScreen != null)
			OnShakeScreen();

		float length = SlotsAudioManager.Instance.Play(Resources.Load("Audio/" + type) as AudioClip);
		if (OnMusicPlayed != null)
			OnMusicPlayed(length);
	}

	public void CancelBigWin()
	{
		if (banner != null)
		{
			banner.Kill();
			banner = null;
			transform.localScale = scale;
		}
		gameObject.SetActive(false);
	}
}

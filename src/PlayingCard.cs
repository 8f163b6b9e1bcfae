using System;
using UnityEngine;
using Engine;
using Holoville.HOTween;

/// <summary>
/// A card: the sprite shows its face or its back, the label its value and suit while face up.
/// </summary>
public class PlayingCard : MonoBehaviour
{
	public tk2dSprite Sprite;
	public tk2dTextMesh Label;

	string Value;
	CardSuit Suit;
	bool FaceUp;

	public void SetCard(string value, CardSuit suit)
	{
		Value = value;
		Suit = suit;
		ShowFace();
	}

	/// <summary>
	/// Instant turns the card at once; otherwise it narrows to an edge, turns, and widens again
	/// over the duration before onComplete is called.
	/// </summary>
	public void FlipTo(bool faceUp, Action onComplete, bool instant = true, float duration = 0f)
	{
		if (instant)
		{
			FaceUp = faceUp;
			ShowFace();
			onComplete();
			return;
		}

		Vector3 scale = transform.localScale;
		Sequence flip = new Sequence();
		flip.Append(HOTween.To(transform, duration / 2, new TweenParms().Prop("localScale", new Vector3(0, scale.y, scale.z))));
		flip.AppendCallback(delegate() { FaceUp = faceUp; ShowFace(); });
		flip.Append(HOTween.To(transform, duration / 2, new TweenParms().Prop("localScale", scale)));
		flip.AppendCallback(delegate() { onComplete(); });
		flip.Play();
	}

	void ShowFace()
	{
		Sprite.SetSprite(FaceUp ? "card_" + Suit.ToString().ToLower() + "_" + Value : "card_back");
		Label.text = FaceUp ? Value + " " + Suit : string.Empty;
		Label.Commit();
	}
}

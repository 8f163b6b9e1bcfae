using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class PlayingCard : MonoBehaviour
{
	public void SetCard(string value, CardSuit suit) { throw new NotImplementedException("issue 7"); }
	public void FlipTo(bool faceUp, Action onComplete, bool instant = true, float duration = 0f) { throw new NotImplementedException("issue 7"); }
}


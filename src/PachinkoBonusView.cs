using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class PachinkoBonusView : ScreenBehavior
{
	public event Action<PachinkoReward> OnReward;
	public void Reset() { throw new NotImplementedException("issue 7"); }
	public void Init(double betAmount, int ballCount) { throw new NotImplementedException("issue 7"); }
}


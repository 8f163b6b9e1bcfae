using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class WheelBonusView : ScreenBehavior
{
	public void Reset() { throw new NotImplementedException("issue 7"); }
	public void InitSteps(Queue<WheelResult> results, List<WheelPosition> positions) { throw new NotImplementedException("issue 7"); }
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class PickRandomBonusView : ScreenBehavior
{
	public void Reset() { throw new NotImplementedException("issue 7"); }
}


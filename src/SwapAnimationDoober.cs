using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class SwapAnimationDoober : MonoBehaviour
{
	public void SetTarget(Vector3 target) { throw new NotImplementedException("issue 6"); }
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FlyupText : MonoBehaviour
{
	public bool SmallMode;
	public void Fire(string text, Vector3 position) { throw new NotImplementedException("issue 6"); }
}


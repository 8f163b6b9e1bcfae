using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class Doober : MonoBehaviour
{
	public event Action OnDie;
	public void UseTarget(GameObject target, Rect spread) { throw new NotImplementedException("issue 6"); }
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class DooberEmitter : MonoBehaviour
{
	public GameObject Target;
	public void Emit(int count, float interval, Rect spread) { throw new NotImplementedException("issue 6"); }
}


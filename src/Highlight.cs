using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class Highlight : MonoBehaviour
{
	public Vector3 Origin { get; set; }
	public Vector2 Box { get; set; }
	public void Play() { throw new NotImplementedException("issue 6"); }
	public void Stop() { throw new NotImplementedException("issue 6"); }
}


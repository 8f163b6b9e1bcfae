// Stand-in for the Trail plug-in: a trail effect that draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Trail : MonoBehaviour
{
	public Point[] requiredPoints;
	public float lifeTime;
	public bool endEmit;
	public void BuildLine() { throw new NotImplementedException("issue 3"); }
	public void Die() { throw new NotImplementedException("issue 3"); }
	public class Point
	{
		public Point(Vector3 position, Quaternion rotation) { }
	}
}


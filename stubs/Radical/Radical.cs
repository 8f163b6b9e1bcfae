// Stand-in for the Radical plug-in: removes a component from a GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Radical
{
	public static void RemoveComponent(GameObject gameObject, Type componentType) { throw new NotImplementedException("issue 3"); }
}


// Stand-in for the Radical plug-in: removes a component from a GameObject.
using System;
using UnityEngine;

public static class Radical
{
	// At once, so that a component of that type can be added again in the same frame.
	public static void RemoveComponent(GameObject gameObject, Type componentType)
	{
		Component c = gameObject.GetComponent(componentType);
		if (c != null) EngineHost.DestroyNow(c);
	}
}

// Stand-in for the Radical plug-in: removes a component from a GameObject.
using System;
using UnityEngine;

public static class Radical
{
	public static void RemoveComponent(GameObject gameObject, Type componentType)
	{
		UnityEngine.Object.Destroy(gameObject.GetComponent(componentType));
	}
}

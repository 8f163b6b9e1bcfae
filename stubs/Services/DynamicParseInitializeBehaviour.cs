// Stand-in for the Parse SDK start-up behind DynamicParseInitializeBehaviour: nothing to connect to.
using UnityEngine;

public class DynamicParseInitializeBehaviour : MonoBehaviour
{
	void Awake()
	{
		Debug.Log("Parse: initialized (no remote service)");
	}
}

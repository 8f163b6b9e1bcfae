using UnityEngine;

/// <summary>
/// Tells the Slot scene which machine to load. It survives the scene load; GameLogic finds it with
/// FindObjectOfType, so a new target removes the one before it.
/// </summary>
public class LoadTarget : MonoBehaviour
{
	public string MachineName;
	public string LoadType;
	public bool IsHighRoller;

	void Awake()
	{
		foreach (LoadTarget old in FindObjectsOfType<LoadTarget>())
		{
			if (old != this)
				Destroy(old.gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	// The fields are set right after AddComponent, so the machine is handed to SlotLoader here,
	// before the Slot scene loads the machine's level.
	void Start()
	{
		SlotLoader.Load(MachineName);
	}
}

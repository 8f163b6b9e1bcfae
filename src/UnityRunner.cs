/*
 * Lazily creates a GameObject carrying this component on first access, keeps it across scene loads
 * with DontDestroyOnLoad, and returns it as a singleton.
 */
using UnityEngine;

public class UnityRunner : MonoBehaviour
{
	private static UnityRunner mInstance;

    void Start()
    {
    }

    void Update()
    {
    }

    public static UnityRunner Instance
    {
        get {
            if (mInstance == null)
            {
                GameObject go = new GameObject("UnityRunner");
                DontDestroyOnLoad(go);
                mInstance = go.AddComponent<UnityRunner>();
            }

            return mInstance;
        }
    }
}

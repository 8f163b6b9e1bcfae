/*
 * Keeps its GameObject alive across scene loads by calling DontDestroyOnLoad in both Awake and
 * Start.
 */
using UnityEngine;

public class PersistObject : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
    {
        DontDestroyOnLoad(this.gameObject);
	}
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
	
	// Update is called once per frame
	void Update () 
    {
	}
}

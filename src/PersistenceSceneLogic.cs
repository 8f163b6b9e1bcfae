using UnityEngine;

public class PersistenceSceneLogic : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
        // Hands over to the LobbyLoader scene as soon as this scene starts.
        Application.LoadLevel("LobbyLoader");
	}
}

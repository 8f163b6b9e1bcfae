/*
 * Its UIPlay handler loads the LobbyLoader scene.
 */
using UnityEngine;

public class UserModNotif : MonoBehaviour {
    public tk2dTextMesh Text;

    public void UIPlay() {
        Application.LoadLevel("LobbyLoader");
    }
}

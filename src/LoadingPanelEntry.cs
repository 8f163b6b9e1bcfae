/*
 * Unity component holding one tk2d text mesh and one clipped sprite.
 */
using UnityEngine;

public class LoadingPanelEntry : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dClippedSprite Sprite;
}


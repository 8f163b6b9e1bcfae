using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class LoadingPanelEntry : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dClippedSprite Sprite;
}


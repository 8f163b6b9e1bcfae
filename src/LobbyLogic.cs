using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class LobbyLogic
{
	public static tk2dSpriteCollectionData LobbyCardData;
	public event Action ReloadLobby;
}


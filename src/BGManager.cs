using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class BGManager : MonoBehaviour
{
	public GameObject[] StandardWinPrefabs;
	public GameObject[] BigWinPrefabs;
	public GameObject[] MegaWinPrefabs;
	public GameObject[] EpicWinPrefabs;
	public GameObject[] FiveOfAKindWinPrefabs;
	public GameObject[] AnimationCancelPrefabs;
	public string WinBGAnimation;
	public string BigWinBGAnimation;
	public string ShiftingBGAnimation;
	public string FreeSpinTransitionSound;
	public string BonusTransitionSound;
}


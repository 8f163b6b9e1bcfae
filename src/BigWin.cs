using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class BigWin : MonoBehaviour
{
	public event Action OnShakeScreen;
	public event Action<float> OnMusicPlayed;
	public void FireBigWin(float time, BigWinType type, Action actionOnHit) { throw new NotImplementedException("issue 6"); }
	public void CancelBigWin() { throw new NotImplementedException("issue 6"); }
}


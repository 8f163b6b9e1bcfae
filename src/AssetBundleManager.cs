using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class AssetBundleManager
{
	public static AssetBundleManager Instance { get; set; }
	public bool PromotedDownloadFailure { get; set; }
	public IEnumerator PreloadLoop(int value1, int value2) { throw new NotImplementedException("issue 8"); }
	public void RefreshBundleConfig() { throw new NotImplementedException("issue 8"); }
	public bool IsMachineLoaded(string machineName) { throw new NotImplementedException("issue 8"); }
	public float GetProgress(string machineName) { throw new NotImplementedException("issue 8"); }
}


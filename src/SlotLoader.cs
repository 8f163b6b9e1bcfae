using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class SlotLoader
{
	public static SlotLoader LatestLoader { get; set; }
	public static string LatestMachine { get; set; }
	public AssetBundle Bundle { get; set; }
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FreeSpinEventArgs : EventArgs
{
	public FreeSpinEventArgs(string tradeSource) { }
	public string TradeSource { get; set; }
}


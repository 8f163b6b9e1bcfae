using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class SymbolViewPool
{
	public static SymbolViewPool Instance { get; set; }
	public event Action ExpValueChanged;
	public double ExpValue { get; set; }
	public void ChangeExpValue(double value) { throw new NotImplementedException("issue 6"); }
	public SymbolView GetSymbolView(SymbolView prefab) { throw new NotImplementedException("issue 6"); }
	public void ReleaseSymbolView(SymbolView view) { throw new NotImplementedException("issue 6"); }
	public void FlushAvailable() { throw new NotImplementedException("issue 6"); }
}


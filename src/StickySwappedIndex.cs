using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class StickySwappedIndex
{
	public int Source;
	public Symbol SwappedSymbol;
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class SwappedIndex
{
	public int Source;
	public int Target;
}


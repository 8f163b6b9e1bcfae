using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class LevelUI : MonoBehaviour
{
	public GameObject Diamonds;
	public double Exp { get; set; }
	public void StartAnimation(double exp, float time) { throw new NotImplementedException("issue 6"); }
}


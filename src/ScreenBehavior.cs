using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class ScreenBehavior : MonoBehaviour
{
	public ScreenStateMachine StateMachine { get; set; }
	public string ScreenType;
	public ScreenStateMachine GetStateMachine() { throw new NotImplementedException("issue 6"); }
	public void Shake(float amount) { throw new NotImplementedException("issue 6"); }
}


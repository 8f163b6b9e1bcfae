using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class LoadTarget : MonoBehaviour
{
	public string MachineName;
	public string LoadType;
	public bool IsHighRoller;
}


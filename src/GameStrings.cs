using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class GameStrings
{
	public static string RateAppDialogText;
	public static string RateAppFeedbackText;
	public static string RateAppRequestText1;
	public static string RateAppRequestText2;
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FinalizeSpinGameState : SlotsGameState
{
}


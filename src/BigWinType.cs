using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public enum BigWinType { Not, FiveOfAKind, BigWin, MegaWin, EpicWin, DoubleExp }


// Stand-in for the outside service behind StatTarget (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public enum StatTarget { All }


// Stand-in for the outside service behind FBUser (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FBUser
{
	public string Id { get; set; }
}


using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FBFriendCell : MonoBehaviour
{
	public tk2dUIToggleButton Checkbox;
	public FBUser User { get; set; }
	public void Populate(FBUser user) { throw new NotImplementedException("issue 9"); }
}


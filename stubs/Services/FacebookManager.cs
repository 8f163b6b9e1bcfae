// Stand-in for the outside service behind FacebookManager (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class FacebookManager
{
	public static FacebookManager Instance { get; set; }
	public void SendGift(string objectId, string message, string[] userIds, string title, string data) { throw new NotImplementedException("issue 9"); }
}


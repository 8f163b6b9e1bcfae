// Stand-in for the outside service behind OpenGraphGift (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class OpenGraphGift
{
	public string ObjectId { get; set; }
	public string Message { get; set; }
	public string Title { get; set; }
	public string Data { get; set; }
}


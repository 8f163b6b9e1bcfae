using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class Achievement
{
	public string Set { get; set; }
	public List<Quest> SubQuests { get; set; }
	public Quest CurrentQuest(User user) { throw new NotImplementedException("issue 4"); }
	public bool IsComplete(User user) { throw new NotImplementedException("issue 4"); }
	public void Update(User user) { throw new NotImplementedException("issue 4"); }
}


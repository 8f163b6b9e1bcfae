using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class IncentiveManager
{
	public static IncentiveManager Instance { get; set; }
	public void Init(User user) { throw new NotImplementedException("issue 4"); }
	public void BuildInstallIncentives() { throw new NotImplementedException("issue 4"); }
	public List<Incentive> CollectRewards() { throw new NotImplementedException("issue 4"); }
}


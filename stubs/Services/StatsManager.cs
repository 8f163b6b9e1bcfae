// Stand-in for the outside service behind StatsManager (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class StatsManager
{
	public static StatsManager Instance { get; set; }
	public void Init(bool flag) { throw new NotImplementedException("issue 9"); }
	public void SessionStart() { throw new NotImplementedException("issue 9"); }
	public void SessionEnd() { throw new NotImplementedException("issue 9"); }
	public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed = false, long longValue = 0, bool flag = false, double doubleValue = 0, StatTarget target = StatTarget.All) { throw new NotImplementedException("issue 9"); }
	public void EndTimedEvent(string eventName) { throw new NotImplementedException("issue 9"); }
	public void QuickEvent(string eventName, bool flag = false) { throw new NotImplementedException("issue 9"); }
	public void Milestone(string name) { throw new NotImplementedException("issue 9"); }
	public void FTUESpin() { throw new NotImplementedException("issue 9"); }
	public void FTUECredits() { throw new NotImplementedException("issue 9"); }
	public void FTUEBigWin() { throw new NotImplementedException("issue 9"); }
	public void FTUEBonus() { throw new NotImplementedException("issue 9"); }
	public void FTUEFreeSpin() { throw new NotImplementedException("issue 9"); }
	public void TrackPurchase(double amount, double cost) { throw new NotImplementedException("issue 9"); }
	public void TrackPurchaseVerification(float amount, float cost, PurchaseVerificationResult result, bool saleMode) { throw new NotImplementedException("issue 9"); }
	public Dictionary<string, object> BuildPlayerStateStats() { throw new NotImplementedException("issue 9"); }
	public string getCreditsBucketForBets(double credits) { throw new NotImplementedException("issue 9"); }
}


// Stand-in for the outside service behind AdManager (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class AdManager
{
	public static AdManager Instance { get; set; }
	public event Action<float> OnCreditsRedeemed;
	public event Action<string> OnSaleClicked;
	public bool WaitingForPostBonusAd { get; set; }
	public bool HasFullScreenAdReady { get; set; }
	public void TriggerAdHook(string hook) { throw new NotImplementedException("issue 9"); }
	public void TriggerMoreGamesHook(string placement) { throw new NotImplementedException("issue 9"); }
	public void DoesMoreGamesExist(string placement, Action onExists) { throw new NotImplementedException("issue 9"); }
	public bool EligableForWatchToEarn() { throw new NotImplementedException("issue 9"); }
	public void ShowWatchToEarn(string source) { throw new NotImplementedException("issue 9"); }
	public void LogEvent(string eventName, string source) { throw new NotImplementedException("issue 9"); }
}


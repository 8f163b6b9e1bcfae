// Stand-in for the ad networks behind AdManager: no ad network here, so hooks only go to the log, every more-games placement exists (its page shows nothing), and a watch-to-earn "video" completes the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class AdManager
{
	private static AdManager instance;

	public static AdManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AdManager();
			}
			return instance;
		}
	}

	public event Action<float> OnCreditsRedeemed;
	// No sale ad is ever shown, so nothing is clicked.
	public event Action<string> OnSaleClicked;

	public bool WaitingForPostBonusAd { get; set; }

	// The stand-in's video needs no download: it is always ready.
	public bool HasFullScreenAdReady { get { return true; } }

	public void TriggerAdHook(string hook)
	{
		Debug.Log("Ads: hook " + hook + " (no ad shown)");
	}

	public void TriggerMoreGamesHook(string placement)
	{
		Debug.Log("Ads: more games " + placement + " (nothing shown)");
	}

	/// <summary>
	/// The stand-in serves every more-games placement (its page shows nothing), so onExists is called.
	/// </summary>
	public void DoesMoreGamesExist(string placement, Action onExists)
	{
		Debug.Log("Ads: more-games placement " + placement);
		onExists();
	}

	public bool EligableForWatchToEarn()
	{
		Resource gift = UserManager.Instance.User.LastBundleConfig.GetGift("WatchToEarn");
		return gift != null && gift.Count > 0;
	}

	public void ShowWatchToEarn(string source)
	{
		if (!EligableForWatchToEarn())
		{
			Debug.Log("Ads: no watch-to-earn video for " + source);
			return;
		}
		LogEvent("watchToEarnVideoStart", source);
		new GameObject("WatchToEarnVideo").AddComponent<WatchToEarnVideo>().Source = source;
	}

	/// <summary>
	/// The watched video pays the WatchToEarn gift of the bundle config.
	/// </summary>
	internal void CompleteWatchToEarn(string source)
	{
		User user = UserManager.Instance.User;
		Resource gift = user.LastBundleConfig.GetGift("WatchToEarn");
		user.UpdateResource(gift);
		user.Stats.TrackInflow("watchToEarn", gift.Count);
		UserManager.Instance.Save(true);
		LogEvent("watchToEarnVideoComplete", source);

		if (OnCreditsRedeemed != null)
		{
			OnCreditsRedeemed((float)gift.Count);
		}
	}

	public void LogEvent(string eventName, string source)
	{
		StatsManager.Instance.LogEvent(eventName, new Dictionary<string, object>() { { "source", source } });
	}
}

/// <summary>
/// The "video" on screen: it ends on its first frame.
/// </summary>
class WatchToEarnVideo : MonoBehaviour
{
	public string Source;

	void Update()
	{
		Destroy(gameObject);
		AdManager.Instance.CompleteWatchToEarn(Source);
	}
}

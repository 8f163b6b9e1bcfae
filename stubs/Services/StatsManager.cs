// Stand-in for the analytics service behind StatsManager: events go to the log (UnityEngine.Debug.Log), nothing is sent.
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class StatsManager
{
	private static StatsManager instance;

	public static StatsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new StatsManager();
			}
			return instance;
		}
	}

	private float? sessionStart;
	private Dictionary<string, float> timedEvents = new Dictionary<string, float>();
	private HashSet<string> ftueSteps = new HashSet<string>();

	public void Init(bool flag)
	{
		Debug.Log("Stats: init " + flag);
	}

	public void SessionStart()
	{
		sessionStart = Time.time;
		Debug.Log("Stats: session start");
	}

	public void SessionEnd()
	{
		if (sessionStart.HasValue)
		{
			Debug.Log("Stats: session end after " + (Time.time - sessionStart.Value).ToString("0.#") + " s");
			sessionStart = null;
		}
	}

	/// <summary>
	/// A timed event is remembered until EndTimedEvent logs how long it ran.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed = false, long longValue = 0, bool flag = false, double doubleValue = 0, StatTarget target = StatTarget.All)
	{
		if (timed)
		{
			timedEvents[eventName] = Time.time;
		}

		string text = "Stats: " + eventName;
		if (parameters != null && parameters.Count > 0)
		{
			List<string> pairs = new List<string>();
			foreach (var pair in parameters)
			{
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			text += " {" + string.Join(", ", pairs) + "}";
		}
		Debug.Log(text);
	}

	public void EndTimedEvent(string eventName)
	{
		float start;
		if (timedEvents.TryGetValue(eventName, out start))
		{
			timedEvents.Remove(eventName);
			Debug.Log("Stats: " + eventName + " ended after " + (Time.time - start).ToString("0.#") + " s");
		}
	}

	public void QuickEvent(string eventName, bool flag = false)
	{
		LogEvent(eventName, null, false, 0, flag);
	}

	public void Milestone(string name)
	{
		Debug.Log("Stats: milestone " + name);
	}

	public void FTUESpin() { FTUEStep("spin"); }
	public void FTUECredits() { FTUEStep("credits"); }
	public void FTUEBigWin() { FTUEStep("bigWin"); }
	public void FTUEBonus() { FTUEStep("bonus"); }
	public void FTUEFreeSpin() { FTUEStep("freeSpin"); }

	/// <summary>
	/// The first-time funnel counts each step once.
	/// </summary>
	private void FTUEStep(string step)
	{
		if (ftueSteps.Add(step))
		{
			Debug.Log("Stats: FTUE step " + step);
		}
	}

	/// <summary>
	/// Cost is in cents, as in PurchasePackage.
	/// </summary>
	public void TrackPurchase(double amount, double cost)
	{
		LogEvent("purchase", new Dictionary<string, object>() { { "credits", amount }, { "revenue", cost / 100.0 } });
	}

	public void TrackPurchaseVerification(float amount, float cost, PurchaseVerificationResult result, bool saleMode)
	{
		LogEvent("purchaseVerification", new Dictionary<string, object>() { { "credits", amount }, { "revenue", cost / 100.0 }, { "result", result }, { "saleMode", saleMode } });
	}

	public Dictionary<string, object> BuildPlayerStateStats()
	{
		User user = UserManager.Instance.User;
		return new Dictionary<string, object>()
		{
			{ "playerLevel", user.Level.LevelNum.ToString() },
			{ "credits", getCreditsBucketForBets(user.Credits) },
			{ "betAmount", user.BetAmount.ToString() },
			{ "spinCount", user.Stats.SpinCount.ToString() },
			{ "payerStatus", user.Stats.PayerStatus },
			{ "totalSpend", user.GetResource("TotalSpend").Count.ToString() }
		};
	}

	/// <summary>
	/// Powers-of-ten buckets: 0, 1-9, 10-99, 100-999...
	/// </summary>
	public string getCreditsBucketForBets(double credits)
	{
		if (credits < 1)
		{
			return "0";
		}
		long low = 1;
		while (low * 10 <= credits)
		{
			low *= 10;
		}
		return low + "-" + (low * 10 - 1);
	}
}

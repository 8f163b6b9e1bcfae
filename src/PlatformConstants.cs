using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The settings of the platform the game is built for (a plain Android-like store build): URLs,
/// version, ids, where the player is saved, the purchase packages and the platform configs.
/// </summary>
public class PlatformConstants
{
	public static string GAME_VERSION = "1.0";
	// The content server on this machine: setting SLOTS_CONTENT (a URL, or a folder), else the "content" folder beside the program.
	public static string S3_BASE = ContentServer(Environment.GetEnvironmentVariable("SLOTS_CONTENT"));
	public static string APP_PREFIX = "slots";
	public static string SUPPORT_EMAIL = "support@slots-studio.example";
	public static string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
	public static string LINK_SCHEME = "slots";
	public static string HIGHEST_WIN_LEADERBOARD_NAME = "highest_win";
	public static double StartingCredits = 10000;
	public static IPersistence[] Persistence = { new LocalFilePersistence() };

	// Product, base credits, credits with the bonus, bonus percent, cost in cents, button, win points, variant.
	public static List<PurchasePackage> PurchasePackages = new List<PurchasePackage>()
	{
		new PurchasePackage("slots.credits.1", 5000, 5000, 0, 199, 0, 2500),
		new PurchasePackage("slots.credits.2", 15000, 18000, 20, 499, 1, 7500),
		new PurchasePackage("slots.credits.3", 35000, 45500, 30, 999, 2, 17500),
		new PurchasePackage("slots.credits.4", 80000, 112000, 40, 1999, 3, 40000),
		new PurchasePackage("slots.credits.5", 220000, 330000, 50, 4999, 4, 110000),
		new PurchasePackage("slots.credits.6", 500000, 800000, 60, 9999, 5, 250000),
		new PurchasePackage("slots.credits.sale.1", 5000, 7500, 50, 199, 0, 2500, 1),
		new PurchasePackage("slots.credits.sale.2", 15000, 24000, 60, 499, 1, 7500, 1),
		new PurchasePackage("slots.credits.sale.3", 35000, 59500, 70, 999, 2, 17500, 1),
		new PurchasePackage("slots.credits.sale.4", 80000, 144000, 80, 1999, 3, 40000, 1),
		new PurchasePackage("slots.credits.sale.5", 220000, 418000, 90, 4999, 4, 110000, 1),
		new PurchasePackage("slots.credits.sale.6", 500000, 1000000, 100, 9999, 5, 250000, 1),
	};

	// The platform's configs: Google Play billing, the store page to rate the app, Facebook gifts.
	private static object[] Configs =
	{
		new GooglePaymentConfig() { StoreKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY" },
		new RateAppConfig() { Url = "market://details?id=com.slotsstudio.slots" },
		new FacebookGiftConfig()
		{
			Gifts = new List<OpenGraphGift>()
			{
				new OpenGraphGift() { ObjectId = "free_credits_gift", Title = "Free Credits", Message = "Here are some free credits for you!", Data = "{\"gift\":\"FriendGift\"}" },
				new OpenGraphGift() { ObjectId = "free_spins_gift", Title = "Lucky Spin", Message = "Take a lucky spin on me!", Data = "{\"gift\":\"FriendGift\"}" },
			}
		},
	};

	private static string ContentServer(string setting)
	{
		if (string.IsNullOrEmpty(setting))
		{
			return "file://" + Path.Combine(AppContext.BaseDirectory, "content");
		}
		return setting.Contains("://") ? setting.TrimEnd('/') : "file://" + Path.GetFullPath(setting).TrimEnd('/');
	}

	/// <summary>
	/// The platform's config of that type, or null when the platform has none.
	/// </summary>
	public static T GetConfig<T>()
	{
		foreach (object config in Configs)
		{
			if (config is T)
			{
				return (T)config;
			}
		}
		return default(T);
	}

	/// <summary>
	/// The store product ids of every purchase package.
	/// </summary>
	public static string[] GetPackageNames()
	{
		return PurchasePackages.ConvertAll(p => p.ProductName).ToArray();
	}
}

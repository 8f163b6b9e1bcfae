using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class PlatformConstants
{
	public static string GAME_VERSION;
	public static string S3_BASE;
	public static string APP_PREFIX;
	public static string SUPPORT_EMAIL;
	public static string FACEBOOK_APP_ID;
	public static string LINK_SCHEME;
	public static string HIGHEST_WIN_LEADERBOARD_NAME;
	public static double StartingCredits;
	public static IPersistence[] Persistence;
	public static List<PurchasePackage> PurchasePackages;
	public static T GetConfig<T>() { throw new NotImplementedException("issue 4"); }
	public static string[] GetPackageNames() { throw new NotImplementedException("issue 4"); }
}


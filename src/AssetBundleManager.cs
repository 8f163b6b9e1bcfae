using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Downloads the bundles of the machines that are not built into the app ("local" load type) from
/// the content server. PreloadLoop fetches the unlocked ones in the background, one at a time; a
/// machine the player picks is promoted and downloaded at once. Downloads run on UnityRunner, so a
/// scene change does not stop them.
/// </summary>
public class AssetBundleManager
{
	private static AssetBundleManager instance;

	// Machine bundles are versioned by the GAME_VERSION folder in their URL.
	private const int BundleVersion = 1;

	private List<BundleDescription> remoteBundles = new List<BundleDescription>();
	private Dictionary<string, AssetBundleLoader> loaders = new Dictionary<string, AssetBundleLoader>();
	private string promotedMachine;

	public static AssetBundleManager Instance
	{
		get
		{
			if (instance == null)
				instance = new AssetBundleManager();
			return instance;
		}
	}

	/// <summary>
	/// True when the download of the machine the player picked last has failed.
	/// </summary>
	public bool PromotedDownloadFailure
	{
		get
		{
			AssetBundleLoader loader;
			return promotedMachine != null && loaders.TryGetValue(promotedMachine, out loader) && loader.Error != null;
		}
	}

	/// <summary>
	/// Waits startDelay seconds, caches the lobby cards bundle of the bundle config's version (the
	/// next start's PreLobbyLogic uses it from the cache), then downloads the remote machines
	/// unlocked at the player's level one after another. A failed download is retried after
	/// retryDelay seconds. Ends when every such machine is loaded or downloading.
	/// </summary>
	public IEnumerator PreloadLoop(int startDelay, int retryDelay)
	{
		yield return new WaitForSeconds(startDelay);
		string cardsUrl = BundleUrl("LobbyCards");
		int cardsVersion = UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion;
		if (!Caching.IsVersionCached(cardsUrl, cardsVersion))
			yield return WWW.LoadFromCacheOrDownload(cardsUrl, cardsVersion);

		while (true)
		{
			int level = UserManager.Instance.User.Level.LevelNum;
			BundleDescription next = remoteBundles.Find(b => b.Level <= level && (!loaders.ContainsKey(b.Name) || loaders[b.Name].Error != null));
			if (next == null)
				yield break;

			AssetBundleLoader loader = StartDownload(next.Name);
			while (!loader.Done)
				yield return null;
			if (loader.Error != null)
				yield return new WaitForSeconds(retryDelay);
		}
	}

	/// <summary>
	/// Takes the remote machines from the player's bundle config (after loading and after a level-up).
	/// </summary>
	public void RefreshBundleConfig()
	{
		remoteBundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
			.FindAll(b => !IsLocal(b.LoadType));
	}

	/// <summary>
	/// A machine built into the app is always loaded; a remote one once its bundle has downloaded.
	/// </summary>
	public bool IsMachineLoaded(string machineName)
	{
		return !remoteBundles.Exists(b => b.Name == machineName) || GetBundle(machineName) != null;
	}

	public float GetProgress(string machineName)
	{
		if (IsMachineLoaded(machineName))
			return 1f;
		AssetBundleLoader loader;
		if (loaders.TryGetValue(machineName, out loader) && loader.m_WWW != null)
			return loader.m_WWW.progress;
		return 0f;
	}

	/// <summary>
	/// Starts the machine's download now (unless it is already running or done) and returns it.
	/// </summary>
	internal AssetBundleLoader PromoteDownload(string machineName)
	{
		promotedMachine = machineName;
		AssetBundleLoader loader;
		if (loaders.TryGetValue(machineName, out loader) && loader.Error == null)
			return loader;
		return StartDownload(machineName);
	}

	internal AssetBundle GetBundle(string machineName)
	{
		AssetBundleLoader loader;
		return loaders.TryGetValue(machineName, out loader) ? loader.Bundle : null;
	}

	private AssetBundleLoader StartDownload(string machineName)
	{
		AssetBundleLoader loader = new AssetBundleLoader();
		loaders[machineName] = loader;
		UnityRunner.Instance.StartCoroutine(loader.Load(BundleUrl(machineName), BundleVersion));
		return loader;
	}

	private static string BundleUrl(string name)
	{
		return PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Android/" + name + ".unity3d";
	}

	private static bool IsLocal(string loadType)
	{
		return string.Equals(loadType, "local", StringComparison.OrdinalIgnoreCase);
	}
}

/*
 * Runs the startup load. It forces landscape, then loads the game config, the user, the bundle
 * config, the remote or local experiment config and the lobby card sprites, and records how long
 * each step took. Each of the five steps adds 0.2 to Progress. On reaching 1, the setter starts
 * the stats session, saves the user, logs the timings and loads "PersistedElements". The object
 * survives level loads, so Update keeps running the user manager's post-init actions. Awake starts
 * in-app purchase setup, which retries the product request and the leftover-item consumption once
 * a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class PreLobbyLogic : MonoBehaviour {

    /// <summary>
    /// File names under persistentDataPath that LoadGameConfig and LoadBundleConfig check for a
    /// stored config copy.
    /// </summary>
    public static string DISK_GAME_BYTES_NAME = "Game.bytes";
    public static string DISK_BUNDLE_BYTES_NAME = "Bundles.bytes";

    private AsyncOperation Async;
    public Camera LoadCam;
    public tk2dUIProgressBar ProgressBar;

    private float progress;

    /// <summary>
    /// Every assignment also updates the bar. Any assignment of 1 or more runs the finish sequence
    /// and loads the next level.
    /// </summary>
    private float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            progress = value;
            ProgressBar.Value = value;

            if (value >= 1)
            {
				StatsManager.Instance.SessionStart();
				StatsManager.Instance.LogEvent("loadingFinish", new Dictionary<string, object>(), false, 0, true, 0, StatTarget.All);
                UserManager.Instance.Save(true);
                reportDeltaTime("Complete");
                flushLoadStats();
                Application.LoadLevel("PersistedElements");
            }
        }
    }

	private RemoteConfig config = new RemoteConfig();
    private bool remoteLoadCanceled;

    private DateTime startTime;
    private DateTime lastStepTime;

    private List<LoadTiming> LoadTimings = new List<LoadTiming>();
	
	// Use this for initialization
	IEnumerator Start () {

		LoadCam.transparencySortMode = TransparencySortMode.Orthographic;		

		ProgressBar.Value = 0;

        // Switch to landscape forcibly
        switch (Input.deviceOrientation)
        {
            // Only portrait and flat orientations trigger this. The screen is forced to
            // LandscapeLeft for half a second, then autorotation is turned back on with only the
            // two landscape orientations allowed. Landscape or unknown orientations leave the
            // screen settings as they are.
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
            case DeviceOrientation.FaceUp:
            case DeviceOrientation.FaceDown:
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                yield return new WaitForSeconds(0.5f);
                Screen.orientation = ScreenOrientation.AutoRotation;
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                break;
        }

        // This step is not awaited. StartCoroutine runs a coroutine up to its first yield at once,
        // and LoadGameConfig does all its reading before that, so the config is in place before
        // the user load begins.
        StartCoroutine(LoadGameConfigStep());
		
		InitalizePlugins();

		// The user must be initialized before the next three steps, since each one reads
		// UserManager.Instance.User.
		yield return StartCoroutine(LoadUser());	

        // This step has to start before LoadLobbyCards. Its nested LoadBundleConfig assigns
        // LastBundleConfig before its first yield, and LoadLobbyCards reads LobbyCardsVersion from
        // it.
        StartCoroutine(LoadUserAndBundles());
        // It is started by name so that CancelConfigLoad can stop it with
        // StopCoroutine("LoadRemoteConfig"), which only reaches coroutines started by string.
        StartCoroutine("LoadRemoteConfig");
        StartCoroutine(LoadLobbyCards());
    }



    private IEnumerator LoadUserAndBundles()
    {
        var user = UserManager.Instance.User;
        UserManager.Instance.CheckPlayerLevelFallback();

        reportDeltaTime("UserLoad");
        user.EnsureSetup();
        // This is the first of two 0.2 steps in this coroutine; the bundle config adds the second.
        Progress += 0.2f;
        Debug.Log("User Loaded - " + user.UserID);

        yield return StartCoroutine(LoadBundleConfig(user));
        reportDeltaTime("BundleConfig");
        AssetBundleManager.Instance.RefreshBundleConfig();
        Progress += 0.2f;
    }

    private IEnumerator LoadGameConfigStep()
    {
        yield return StartCoroutine(LoadGameConfig());
        reportDeltaTime("GameConfig");
        Progress += 0.2f;
    }

    private IEnumerator LoadRemoteConfig()
    {
        // This is a five-second timeout. If the web load hasn't finished by then, CancelConfigLoad
        // falls back to the disk config. CancelInvoke drops the timer when the web load returns
        // first.
        Invoke("CancelConfigLoad", 5);
        yield return StartCoroutine(config.LoadFromWeb());
        CancelInvoke("CancelConfigLoad");

        // When the timeout has fired, the local config has already been applied and has added its
        // 0.2. This check skips a second application, so only one of the remote and local paths
        // counts toward Progress.
        if (!remoteLoadCanceled)
        {
            if (config.Loaded)
            {
                UserManager.Instance.SetExperimentOverrides(config.ExperimentOverrides);
                Engine.GameConfig.Instance.SetExperimentValues(UserManager.Instance.GetExperiment("E3"));
                reportDeltaTime("RemoteConfig");
                Progress += 0.2f;
            }
            else
            {
                // A web load that ended without loading the config falls back to the disk copy,
                // the same as a timeout does.
                LoadLocalConfig();
            }
        }
    }

    private void LoadLocalConfig()
    {
        config.LoadFromDisk();
        UserManager.Instance.SetExperimentOverrides(config.ExperimentOverrides);
        // The order matches the remote path: the overrides are set first, then the "E3" experiment
        // is read and passed to the game config.
        Engine.GameConfig.Instance.SetExperimentValues(UserManager.Instance.GetExperiment("E3"));
        reportDeltaTime("LocalConfig");
        Progress += 0.2f;
    }

    public void CancelConfigLoad()
    {
        // If the config loaded in time, the timer's call does nothing.
        if (!config.Loaded)
        {
            remoteLoadCanceled = true;
            config.CancelWebLoad = true;
            StopCoroutine("LoadRemoteConfig");
            LoadLocalConfig();
        }
    }

	void Update() {
		UserManager.Instance.CheckAndRunPostInitActions();
	}

	private IEnumerator LoadUser() {
		// An empty persistence list throws here, inside the coroutine, before the user manager is
		// initialized.
		if(PlatformConstants.Persistence.Length == 0) {
			throw new Exception("No persistence implementations set in PlatformConstants.cs");
		}

		yield return StartCoroutine(UserManager.Instance.Initialize());	
	}

	private void InitalizePlugins() {
		var pConfig = PlatformConstants.GetConfig<ParseConfig>();

		// When a ParseConfig exists, a "Parse" object that survives level loads is created to host
		// the Parse initializer.
		if(pConfig != null) {
			var parseGO = new GameObject("Parse");
			DontDestroyOnLoad(parseGO);
			parseGO.AddComponent<DynamicParseInitializeBehaviour>();
		}

	}

    public IEnumerator LoadLobbyCards()
    {
        string platformFolder;
            // The platform folder is fixed to "Android/".
            platformFolder = "Android/";
        bool loadedFromCache = false;
        // The cached bundle is tried only when this exact LobbyCardsVersion is already cached. On
        // a cache miss or a load error, the cards come from the built-in Resources copy instead.
        if (Caching.IsVersionCached(PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + platformFolder + "LobbyCards.unity3d", UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion))
        {
            WWW cardswww = WWW.LoadFromCacheOrDownload(PlatformConstants.S3_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + platformFolder + "LobbyCards.unity3d", UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion);
            yield return cardswww;
            if (string.IsNullOrEmpty(cardswww.error))
            {
                LobbyLogic.LobbyCardData = (cardswww.assetBundle.mainAsset as GameObject).GetComponent<tk2dSpriteCollectionData>();
                loadedFromCache = true;
                Debug.Log("Lobby cards loaded from cache");
            }
        }
        if (!loadedFromCache)
        {
            GameObject diskLobbyCards = Resources.Load("LobbyCards Data/LobbyCards") as GameObject;
            LobbyLogic.LobbyCardData = diskLobbyCards.GetComponent<tk2dSpriteCollectionData>();
            Debug.Log("Lobby cards loaded locally");
        }
        reportDeltaTime("LobbyCards");
        Progress += 0.2f;
        yield return null;
    }

    public IEnumerator LoadBundleConfig(Engine.User user)
    {
        bool loadedFromDisk = false;
        // The stored copy is used only when its version number is strictly greater than the one in
        // the app's "Bundles" resource. For example, disk 12 against app 12 loads the app copy, as
        // does a missing file.
        if (File.Exists(Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME))
        {
            byte[] diskBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME);
            bool diskIsNewerThanApp = false;
            using (Stream diskCheck = new MemoryStream(diskBytes))
            {
                TextAsset asset = Resources.Load("Bundles") as TextAsset;
                using (Stream appCheck = new MemoryStream(asset.bytes))
                {
                    int diskVersion = Engine.BundleConfig.FindVersionNumber(diskCheck);
                    int appVersion = Engine.BundleConfig.FindVersionNumber(appCheck);
                    Debug.Log("Versions - Disk: " + diskVersion + " App: " + appVersion);
                    if (diskVersion > appVersion)
                    {
                        diskIsNewerThanApp = true;
                    }
                }
            }

            if (diskIsNewerThanApp)
            {
                using (Stream s = new MemoryStream(diskBytes))
                {
                    Engine.BundleConfig bundle = new Engine.BundleConfig(s);
                    UserManager.Instance.User.LastBundleConfig = bundle;
                    loadedFromDisk = true;
                    Debug.Log("Bundle file loaded from Disk");
                }
            }
        }

        if (!loadedFromDisk)
        {
            TextAsset asset = Resources.Load("Bundles") as TextAsset;
            using (Stream s = new MemoryStream(asset.bytes))
            {
                Engine.BundleConfig bundle = new Engine.BundleConfig(s);
                UserManager.Instance.User.LastBundleConfig = bundle;
                Debug.Log("Bundle file loaded locally");
            }
        }
        // The only yield comes after the work, so LastBundleConfig is already set when
        // StartCoroutine returns.
        yield return null;
    }

    public IEnumerator LoadGameConfig()
    {
        bool loadedFromDisk = false;
        // This follows the same rule as LoadBundleConfig, compared against the "Game" resource.
        // Either way, GameConfig.Instance.LoadConfig receives the chosen bytes.
        if (File.Exists(Application.persistentDataPath + "/" + DISK_GAME_BYTES_NAME))
        {
            byte[] diskBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + DISK_GAME_BYTES_NAME);
            bool diskIsNewerThanApp = false;
            using (Stream diskCheck = new MemoryStream(diskBytes))
            {
                TextAsset asset = Resources.Load("Game") as TextAsset;
                using (Stream appCheck = new MemoryStream(asset.bytes))
                {
                    int diskVersion = Engine.GameConfig.FindVersionNumber(diskCheck);
                    int appVersion = Engine.GameConfig.FindVersionNumber(appCheck);
                    Debug.Log("Versions - Disk: " + diskVersion + " App: " + appVersion);
                    if (diskVersion > appVersion)
                    {
                        diskIsNewerThanApp = true;
                    }
                }
            }

            if (diskIsNewerThanApp)
            {
                using (Stream s = new MemoryStream(diskBytes))
                {
                    Engine.GameConfig.Instance.LoadConfig(s);
                    loadedFromDisk = true;
                    Debug.Log("Game file loaded from Disk");
                }
            }
        }

        if (!loadedFromDisk)
        {
            TextAsset asset = Resources.Load("Game") as TextAsset;
            using (Stream s = new MemoryStream(asset.bytes))
            {
                Engine.GameConfig.Instance.LoadConfig(s);
                Debug.Log("Game file loaded locally");
            }
        }
        yield return null;
    }

    /// <summary>
    /// Records the time since Awake and since the previous report, then moves the step mark
    /// forward. For example, with Awake at 0 s, the last report at 1.2 s and this one at 3.4 s,
    /// SecondsFromStart is 3.4 and Seconds is 2.2.
    /// </summary>
    private void reportDeltaTime(string label)
    {
        DateTime time = DateTime.Now;
        LoadTiming loadingTime = new LoadTiming();
        loadingTime.Name = label;
        loadingTime.SecondsFromStart = (time - startTime).TotalSeconds;
        loadingTime.Seconds = (time - lastStepTime).TotalSeconds;
        LoadTimings.Add(loadingTime);
        lastStepTime = time;
    }

    private void flushLoadStats()
    {
        // One "LoadFunnel" event is sent per timing, for example "LoadFunnelUserLoad". Both
        // durations are rounded to whole seconds by Convert.ToInt32, so 3.4 becomes "3" and 2.2
        // becomes "2".
        foreach (LoadTiming t in LoadTimings)
        {
            StatsManager.Instance.LogEvent(
            "LoadFunnel" + t.Name,
            new Dictionary<string, object>() { 
                        { "FromStart" , Convert.ToInt32(t.SecondsFromStart).ToString()},
                        { "Delta" , Convert.ToInt32(t.Seconds).ToString()}
                }, false, 0, false, 0, StatTarget.All);
        }
    }

	private void Awake() {
        // Both time marks start in Awake, before Start runs, so the first timing, "IAP
        // Initialized", covers only the setup below.
        startTime = DateTime.Now;
        lastStepTime = DateTime.Now;
        StatsManager.Instance.Init(true);
		DontDestroyOnLoad(this);
        string[] IAPSkus = PlatformConstants.GetPackageNames();
        var GoogleConfig = PlatformConstants.GetConfig<GooglePaymentConfig>();
        // The store key is passed only when a Google payment config exists; the product request is
        // sent either way.
        if (GoogleConfig != null)
        {
            IAP.init(GoogleConfig.StoreKey);
        }
        IAP.requestProductData(IAPSkus, IAPSkus, ReceiveIAPProducts); 
        reportDeltaTime("IAP Initialized");
	}

    /// <summary>
    /// The counter is static, so it carries over between instances. Since each retry waits one
    /// second, an error is logged only at the 60th, 120th and later multiples of 60 failures.
    /// </summary>
    private static int receiveIAPFailureCounter = 0;
    private void ReceiveIAPProducts(List<IAPProduct> products)
    {

        if (products == null)
        {
            if (++receiveIAPFailureCounter % 60 == 0)
            {
                Debug.LogError(string.Format("ReceiveIAPFail X {0}", receiveIAPFailureCounter));
            }

            StartCoroutine(RetryRequestProductData());
        }
        else
        {
            // Once product data arrives, leftover purchases are consumed through a PurchaseDialog
            // in the scene.
            AttemptConsumeIAPProducts();
        }
    }

    private IEnumerator RetryRequestProductData()
    {
        yield return new WaitForSeconds(1.0f);
        string[] IAPSkus = PlatformConstants.GetPackageNames();
        IAP.requestProductData(IAPSkus, IAPSkus, ReceiveIAPProducts); 
        yield return null;
    }

    private void AttemptConsumeIAPProducts()
    {
        PurchaseDialog purchDialog = (PurchaseDialog)FindObjectOfType(typeof(PurchaseDialog));
        if(purchDialog != null)
        {
            purchDialog.ConsumeLeftoverItems();
        }
        else
        {
            // If no PurchaseDialog exists yet, the check repeats every second until one does.
            StartCoroutine(RetryAttemptConsumeIAPProducts());
        }
    }

    private IEnumerator RetryAttemptConsumeIAPProducts()
    {
        yield return new WaitForSeconds(1.0f);

        AttemptConsumeIAPProducts();

        yield return null;
    }
}

/// <summary>
/// Holds one step's timing as recorded by reportDeltaTime: seconds since Awake, and seconds since
/// the previous step.
/// </summary>
public class LoadTiming
{
    public string Name;
    public double SecondsFromStart;
    public double Seconds;
}

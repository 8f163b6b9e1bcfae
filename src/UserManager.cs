/*
 * Holds the single player profile and everything keyed off it: loading and saving through an array
 * of persistence back ends, experiment variant assignment, achievement and quest events, Facebook
 * login, likes, friends and deep links, and support-email diagnostics. Initialize is a coroutine
 * that must finish before most members are used, since they dereference User. It waits for the
 * Facebook SDK when an app ID is configured, loads from the first persistence, creates a new user
 * if none came back, then builds experiments and achievements. Save writes the same User to every
 * registered persistence, and TryFacebookPersistenceSync or AddPersistence can grow that list
 * later. Facebook calls complete asynchronously and change User or raise events when they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Facebook;
using System.Collections;
using Engine;

public class UserManager {
    /// <summary>
    /// Static and shared by all instances. The constructor fills it from PlatformConstants and
    /// throws if it is null or empty, and additions replace the whole array instead of changing it
    /// in place.
    /// </summary>
    public static IPersistence[] Persistence;

    private static UserManager instance;

    /// <summary>
    /// Private, so the Instance getter is the only way to build one. When no persistence is
    /// configured this throws InvalidOperationException, the instance field stays null, and the
    /// next Instance access tries again.
    /// </summary>
    private UserManager()
    {
        Persistence = PlatformConstants.Persistence;

        if (Persistence == null || Persistence.Length == 0)
        {
            throw new InvalidOperationException("UserManager.Persistence not set to a valid IPersistence implementation. Try LocalFilePersistence.");
        }
    }

    public User User { get; set; }
    /// <summary>
    /// Returns the value read back from User, so any adjustment made by the BetAmount setter shows
    /// in the result.
    /// </summary>
    public double SetBet(double bet)
    {
        User.BetAmount = bet;
        return User.BetAmount;
    }

    /// <summary>
    /// Does nothing before a user exists; otherwise each persistence receives the same User with a
    /// null callback, in array order.
    /// </summary>
    public void Save(bool instant = true)
    {
        if (User == null)
        {
            return;
        }

        foreach (var persistence in Persistence)
        {
            persistence.SaveUser(User, null);
        }
    }

    public bool LoadFailed = false;

    /// <summary>
    /// Replaces User with a fresh profile seeded with PlatformConstants.StartingCredits, runs its
    /// setup, and points the incentive manager at it together with the install incentives.
    /// Initialize calls this when loading returned null.
    /// </summary>
    public void NewUser()
    {
        Debug.Log("NEW USER");
        User = new User()
        {
            Credits = PlatformConstants.StartingCredits
        };
        User.EnsureSetup();
        User.SetupNewUser();

        IncentiveManager.Instance.Init(User);
        IncentiveManager.Instance.BuildInstallIncentives();
    }

    public Dictionary<string, int> Experiments;

    public string CurrentTheme;

    /// <summary>
    /// Actions queued here run one per call to CheckAndRunPostInitActions, in the order they were
    /// added; the same lock guards enqueue and dequeue.
    /// </summary>
    Queue<Action> PostInitActions = new Queue<Action>();

    public List<Experiment> ExperimentOverrides = new List<Experiment>();

    public bool FacebookReady = false;

    public Action OnFBInitialized;

    /// <summary>
    /// Each wait loop yields null, so the coroutine resumes every frame until its callback sets the
    /// flag. Completion therefore depends on the SDK and the persistence each invoking its
    /// callback.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (!string.IsNullOrEmpty(PlatformConstants.FACEBOOK_APP_ID))
        {
            // Starts true, so the wait loop below holds loading until the init callback clears it.
            bool waitingForFBInit = true;

            // Once the SDK is ready, the callback releases the wait and checks for a deep link. It
            // fires OnFBInitialized at most once by clearing it afterwards, and queues app
            // activation as a post-init action instead of calling it here.
            FB.Init(() =>
            {
                waitingForFBInit = false;
                FB.GetDeepLink(CheckDeepLink);

                if (OnFBInitialized != null)
                {
                    OnFBInitialized();
                    OnFBInitialized = null;
                }

                AddPostInitAction(() =>
                {
                    Debug.Log("Post init action happened");

                    FB.ActivateApp();
                });
                
            }, PlatformConstants.FACEBOOK_APP_ID);

            Debug.Log("Waiting for FB app");

            while (waitingForFBInit)
            {
                yield return null;
            }

            Debug.Log("Finishing waiting for FB");
        }
        
        bool gotUser = false;

        // Only the first persistence is read from; the others are write targets for Save. The
        // callback may return null, which leads to NewUser below.
        Persistence[0].LoadUser((user) => {
            User = user;

            gotUser = true;
        });

        Debug.Log("Trying to fetch user");

        while (!gotUser)
        {
            yield return null;
        }

        Debug.Log("Done fetching user");

        if (User == null)
        {
            NewUser();            
        }
        // Runs for loaded users too, and runs again for a new user after NewUser has already
        // called it.
        User.EnsureSetup();
		

        if (!User.Dates.ContainsKey("MoreGamesNotif"))
        {
            // Schedules the first more-games notification at a random point one to three days from
            // now, and only when the user has no such date yet.
            User.Dates["MoreGamesNotif"] = DateTime.UtcNow.AddDays(UnityEngine.Random.Range(1.0f, 3.0f));
        }

        InitExperiments();

        InitAchievements();

        // Write the patch version, if it's different, this is a new version, clear the cache
        if (User.CurrentVersion == null || User.CurrentVersion != PlatformConstants.GAME_VERSION)
        {
            // A null stored version means a brand-new profile, so only a real version change sets
            // UpdatedThisSession. Both cases stamp the current version and clear Unity's asset
            // cache.
            if (User.CurrentVersion != null)
			{
                UpdatedThisSession = true;
			}

            Debug.Log("CLEARING CACHE FOR NEW VERSION");

            User.CurrentVersion = PlatformConstants.GAME_VERSION;
            Caching.CleanCache();
        }

        // A new user reaches this after NewUser already called Init, so it passes through Init
        // twice.
        IncentiveManager.Instance.Init(User);
    }

    /// <summary>
    /// Adds a Facebook-backed Parse persistence to the save list only after four checks pass: the
    /// SDK is initialised, the user is flagged as a Facebook user, a login succeeds, and that
    /// persistence returns a non-null user. Any failed step ends the coroutine with nothing
    /// changed. The loaded user serves only as this check and is not copied into User.
    /// </summary>
    public IEnumerator TryFacebookPersistenceSync()
    {
        if (!FB.IsInitialized)
        {
            yield break;
        }

        // Check user for FB ID
        if (User == null || !User.IsFBUser)
        {
            Debug.Log("User is not a facebook user. Aborting FB Sync");
            yield break;
        }

        // Check if we're logged in, if not, log in
        if (!FB.IsLoggedIn)
        {
            bool loggingIn = true;

            // The callback clears the flag whatever the outcome, so IsLoggedIn is tested again
            // after the wait.
            FB.Login("user_friends", r => { 
                loggingIn = false;
            });

            while (loggingIn)
            {
                yield return null;
            }

            if (!FB.IsLoggedIn)
            {
                yield break;
            }
        }

        FBParseSyncPersistence parse = new FBParseSyncPersistence();

        bool loadingUser = true;

        User parseUser = null;

        parse.LoadUser((u) => {
            loadingUser = false;
            parseUser = u;
        
        });

        while (loadingUser)
        {
            yield return null;
        }

        if (parseUser == null)
        {
            yield break;
        }

        List<IPersistence> waysToSave = Persistence.ToList();

        waysToSave.Add(parse);

        Persistence = waysToSave.ToArray();
    }

    public void AddPostInitAction(Action action)
    {
        lock (PostInitActions)
        {
            PostInitActions.Enqueue(action);
        }
    }

    /// <summary>
    /// Runs at most one queued action per call, so the queue drains only through repeated calls.
    /// The count is checked before the lock is taken.
    /// </summary>
    public void CheckAndRunPostInitActions()
    {
        if (PostInitActions != null && PostInitActions.Count > 0)
        {
            lock (PostInitActions)
            {
                var action = PostInitActions.Dequeue();
                action();
            }
        }
    }

    /// <summary>
    /// Rebuilds the default table from scratch on each call. It sets fixed values for most
    /// experiments and hashed per-user buckets for Ads and Sales, each with four variants numbered
    /// 0 to 3.
    /// </summary>
    public void InitExperiments()
    {
        Experiments = new Dictionary<string, int>();

        Experiments["RateMyApp"] = 1;

        Experiments["RefreshNotifs"] = 1;

        Experiments["DON"] = 1;

        Experiments["ExpSpeed"] = 0;

        Experiments["OfferWall"] = 0;

        Experiments["WatchToEarn"] = 0;
		
		Experiments ["FTUEBonus"] = 1;

        InitVariants("Ads", 4, "adsalt");
        InitVariants("Sales", 4, "salessalt");
    }

    public void InitVariants(string experimentName, int variants, string salt = "")
    {
        Experiments[experimentName] = CalculateVariant(experimentName, variants, salt);
    }

    /// <summary>
    /// Deterministic bucket in the range 0 to variants - 1, seeded from a hash of UserID, name and
    /// salt over their chars, the same on every run. Throws if variants is negative.
    /// </summary>
    public int CalculateVariant(string experimentName, int variants, string salt = "")
    {
        int seed;

        if (string.IsNullOrEmpty(salt))
        {
            // The fold multiplies by 31 and adds each char code, wrapping on overflow under C#'s
            // default unchecked arithmetic. For the chars a and b it gives 0*31+97 = 97, then
            // 97*31+98 = 3105.
            seed = (User.UserID + experimentName).Aggregate(0, (hash, c) => hash * 31 + c);
        }
        else
        {
            seed = (User.UserID + experimentName + salt).Aggregate(0, (hash, c) => hash * 31 + c);
        }

        // Negative hashes are negated before seeding System.Random, and the first Next(variants)
        // draw picks the bucket, so the same inputs always give the same variant.
        if (seed < 0)
        {
            seed = -seed;
        }

        var rand = new System.Random(seed);

        return rand.Next(variants);
    }
    
    #region Achievements
    public List<Achievement> Achievements { get; set; }

    public bool UpdatedThisSession { get; set; }

    /// <summary>
    /// Rebuilds the three achievement sets, updates them against the current User, and fires
    /// completion events for any quest already finished. Only handlers attached before this call
    /// see those events.
    /// </summary>
    public void InitAchievements()
    {
        Achievements = new List<Achievement>();
        foreach (var set in new[] { "Streak", "BigWin", "Classic" })
        {
            BuildAchievements(set);
        }

        UpdateAchievements();
        CheckForCompleteQuests();
    }

    public void CheckForCompleteQuests()
    {
        foreach (var achieve in Achievements)
        {
            // A null current quest is skipped; only a non-null, completed quest triggers the
            // completion handler.
            var quest = achieve.CurrentQuest(User);

            if (quest != null && quest.IsCompleted(User))
            {
                achieve_OnQuestComplete(achieve);
            }
        }
    }

    public event Action<bool> QuestsUpdated;

    public event Action<Achievement> QuestComplete;

    public event Action QuestCompleteReminder;

    public event Action<Achievement> QuestProgress;

    void achieve_OnQuestProgress(Achievement achieve)
    {
        if (QuestProgress != null)
        {
            QuestProgress(achieve);
        }
    }

    /// <summary>
    /// Raises QuestsUpdated(true) before QuestComplete, so listeners get the general refresh first.
    /// </summary>
    void achieve_OnQuestComplete(Achievement achieve)
    {
        if (QuestsUpdated != null)
        {
            QuestsUpdated(true);
        }

        if (QuestComplete != null)
        {
            QuestComplete(achieve);
        }
    }

    public void RaiseQuestCompleteReminder()
    {
        if (QuestCompleteReminder != null)
        {
            QuestCompleteReminder();
        }
    }

    /// <summary>
    /// Each set expects three quests in GameConfig with suffixes _1 to _3; the set Streak uses
    /// Streak_1, Streak_2 and Streak_3. The new achievement's progress and completion events are
    /// relayed through this manager's events.
    /// </summary>
    public void BuildAchievements(string set)
    {
        Achievement achieve;
        Achievements.Add(achieve = new Achievement ()
        {
            Set = set,
            SubQuests = new List<Quest>() { 
                GameConfig.Instance.GetQuest(set + "_1"),
                GameConfig.Instance.GetQuest(set + "_2"),
                GameConfig.Instance.GetQuest(set + "_3")
            }
        });
        achieve.OnQuestProgress += achieve_OnQuestProgress;
        achieve.OnQuestComplete += achieve_OnQuestComplete;
    }
    
    public void SortAchievements()
    {
    }

    /// <summary>
    /// Clears progress by zeroing both token resources of every sub-quest. It neither rebuilds the
    /// list nor raises events.
    /// </summary>
    public void ResetAchievements()
    {
        foreach (Achievement achieve in Achievements)
        {
            foreach (var subQuest in achieve.SubQuests)
            {
                User.GetResource(subQuest.GetCollectionToken()).Count = 0;
                User.GetResource(subQuest.GetCompletionToken()).Count = 0;
            }
        }
    }

    public void UpdateAchievements()
    {
        foreach (Achievement achieve in Achievements)
        {
            achieve.Update(User);
        }
    }
    
    /// <summary>
    /// Reports one boolean: true and an early return as soon as any achievement's current quest is
    /// completed, otherwise false after checking them all.
    /// </summary>
    public void CheckForCompletedAchievements()
    {
        foreach (Achievement achieve in Achievements)
        {
            if (achieve.CurrentQuest(User) != null && achieve.CurrentQuest(User).IsCompleted(User))
            {
                if (QuestsUpdated != null)
                {
                    QuestsUpdated(true);
                }

                return;
            }    
        }

        if (QuestsUpdated != null)
        {
            QuestsUpdated(false);
        }
    }
    
    #endregion

    #region Quest Updating methods

    /// <summary>
    /// With delta true the value is added, so the default call increments by one; with delta false
    /// it overwrites. Either way, achievements are re-evaluated against the new count.
    /// </summary>
    public void SetQuestResource(string resource, double value = 1.0, bool delta = true)
    {
        if (delta)
        {
            User.GetResource(resource).Count += value;
        }
        else
        {
            User.GetResource(resource).Count = value;
        }

        UpdateAchievements();
    }

    #endregion

    #region "Experiments"

    public void SetExperimentOverrides(List<Experiment> overrides)
    {
        ExperimentOverrides = overrides;
    }

    /// <summary>
    /// Lookup order is overrides, then the default table, then 0. A Split override treats Value as
    /// the number of buckets, so a Value of 4 yields a hashed 0 to 3 for this user; any other type
    /// returns Value itself.
    /// </summary>
    public int GetExperiment(string key)
    {
        if (ExperimentOverrides != null && ExperimentOverrides.Find(e => e.Name == key) != null)
        {
            var experiment = ExperimentOverrides.Find(e => e.Name == key);

            if (experiment.Type == "Split")
            {
                return CalculateVariant(experiment.Name, experiment.Value, experiment.Salt);
            }
            else
            {
                return experiment.Value;
            }
        }

        if (Experiments != null && Experiments.ContainsKey(key))
        {
            return Experiments[key];
        }

        return 0;
    }

    /// <summary>
    /// True when either source has the key, whatever its value, so an experiment set to 0 still
    /// counts as present.
    /// </summary>
    public bool HasExperiment(string key)
    {
        if (ExperimentOverrides != null && ExperimentOverrides.Find(e => e.Name == key) != null)
        {
            return true;
        }

        if (Experiments != null && Experiments.ContainsKey(key))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Lists every known name once, overrides first, under three headers: the resolved value from
    /// GetExperiment, the raw override values, and the default table. The whole text is prefixed
    /// with the hash code of the user ID. Experiments is read directly, so InitExperiments must
    /// have run first.
    /// </summary>
    public string BuildExperimentText()
    {
        var names = new List<string>();

        string Overrides = "---Overrides---";
        string Defaults = "---ID Variant---";
        string Final = "---Final---";

        foreach (var item in ExperimentOverrides)
        {
            if (!names.Contains(item.Name))
            {
                names.Add(item.Name);
            }

            if (item.Type == "Split")
            {
                Overrides += "\r\n" + item.Name + " : " + CalculateVariant(item.Name, item.Value, item.Salt);
            }
            else
            {
                Overrides += "\r\n" + item.Name + " : " + item.Value;
            }
        }

        foreach (var item in Experiments.Keys)
        {
            if (!names.Contains(item))
            {
                names.Add(item);
            }

            Defaults += "\r\n" + item + " : " + Experiments[item];
        }

        foreach (var item in names)
        {
            Final += "\r\n" + item + " : " + GetExperiment(item);
        }

        return User.UserID.GetHashCode() + "\r\n" + Final + "\r\n" + Overrides + "\r\n" + Defaults;
    }

    /// <summary>
    /// Returns the union of override and default names in first-seen order, with duplicates
    /// dropped. Like BuildExperimentText, it needs Experiments initialised.
    /// </summary>
    public List<string> GetAllExperimentNames()
    {
        var names = new List<string>();

        foreach (var item in ExperimentOverrides)
        {
            if (!names.Contains(item.Name))
            {
                names.Add(item.Name);
            }
        }

        foreach (var item in Experiments.Keys)
        {
            if (!names.Contains(item))
            {
                names.Add(item);
            }
        }

        return names;
    }

    #endregion


    /// <summary>
    /// Lazily constructed without a lock, so the first access must come from a single thread.
    /// </summary>
    public static UserManager Instance 
    { 
        get {
            
            if (instance == null)
            {
                instance = new UserManager();
            }

            return instance;
        }
    }

    #region Other
    
    /// <summary>
    /// Leaves the player one point of experience short of a level. For levelNum 5,
    /// HighestGrantedLevel becomes 4 and Exp becomes Levels[4].RequiredExp - 1. The list is indexed
    /// by levelNum - 1, so levelNum must be between 1 and the list count.
    /// </summary>
    public void SetLevelToBefore(int levelNum)
    {
        User.HighestGrantedLevel = levelNum-1;
        User.Exp = GameConfig.Instance.Levels[levelNum-1].RequiredExp-1;
    }

    /// <summary>
    /// Clears pending free spins and bonus triggers on the current user.
    /// </summary>
    public void ResetBonuses()
    {
        User.GetResource("FreeSpin").Count = 0;
        User.GetResource("Bonus").Count = 0;
    }

    #endregion
    #region Facebook
    /// <summary>
    /// Builds a mailto link whose fixed subject and body text are already percent-encoded. The
    /// source and user ID are appended as they are, followed by the Base64 diagnostics. The
    /// purchase marker line is added only when purchaseData is given.
    /// </summary>
    public void InvokeSupportEmail(string source, PurchaseFailedPayload purchaseData = null)
    {
        var subjectPart = "subject=In%20Game%20Support%20Request%20-%20" + source + "%20-%20" + instance.User.UserID;
        var bodyPart = "&body=[Please%20Describe%20what%20is%20happening%20here]%0D%0A%0D%0A%0D%0A%0D%0APlease%20leave%20the%20following%20information%20intact%20as%20it%20helps%20us%20diagnose%20your%20issue%0D%0A------------------%0D%0A";

        if (purchaseData != null)
        {
            bodyPart += "%20CalreTro_Purchase_Support_DO_NOT_DELETE%20%0D%0A";
        }
        var email = "mailto:" + PlatformConstants.SUPPORT_EMAIL + "?" + subjectPart + bodyPart + Instance.User.UserID + "%0D%0A" + Instance.EncodeSupportData(purchaseData) + "%0D%0A%0D%0A";
        Application.OpenURL(email);
    }

    /// <summary>
    /// The diagnostics string is only Base64-encoded, not hashed, so support can decode it. Fields
    /// are separated by "----".
    /// </summary>
    public string EncodeSupportData(PurchaseFailedPayload paymentData)
    {        
        string data = string.Empty;

        if (paymentData != null)
        {
            data += "Payment Package:" + paymentData.PackageName + "----";
            data += "Payment Time:" + paymentData.PurchaseTime + "----";
            data += "Payment Timezone:" + paymentData.TimeZone + "----";
        }

        data += "Level:" + User.Level.LevelNum + "----";
        data += "GameVersion:" + PlatformConstants.GAME_VERSION + "----";
        data += "OS:" + SystemInfo.operatingSystem + "----";
        data += "DeviceModel:" + SystemInfo.deviceModel + "----";
        data += "DeviceName:" + SystemInfo.deviceName + "----";
        data += "DeviceType:" + SystemInfo.deviceType + "----";
        data += "DeviceID:" + SystemInfo.deviceUniqueIdentifier + "----";
        if (Parse.ParseUser.CurrentUser != null)
        {
            data += "ParseID:" + Parse.ParseUser.CurrentUser.ObjectId + "----";
        }
        data += "Mem:" + SystemInfo.graphicsMemorySize + "/" + SystemInfo.systemMemorySize + "/" + SystemInfo.maxTextureSize + "----";
        data += "PayerStatus:" + User.Stats.PayerStatus + "----";
        data += "TotalPurchased:" + User.Stats.SumPurchases + "----";
        // Appends every non-zero resource except WinPoints as name:count.
        foreach(var item in User.Resources) {
            if (item.Value.Name != "WinPoints" && item.Value.Count != 0)
            {
                data += item.Value.Name + ":" + item.Value.Count + "----";
            }
        }
        var bytes = Encoding.UTF8.GetBytes(data);
    
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Has three outcomes. If the reward was already granted, it calls back (true, 0) at once. If
    /// the SDK is ready and the player is logged in, it queries the like and calls back later.
    /// Otherwise the callback is never invoked.
    /// </summary>
    public void CheckLike(Action<bool, double> resultCallback)
    {
        if (Instance.User.GetResource("LikeRewardGranted").Count >= 1)
        {
            resultCallback(true, 0);
        }
        else if (FacebookReady && FB.IsLoggedIn)
        {
            // A non-empty data list means the page is liked. The reward and the LikeRewardGranted
            // flag are granted together, so any later call takes the first branch. An error, a
            // missing data key or an empty list reports (false, 0).
            FB.API("me/likes/" + FAN_PAGE_ID, HttpMethod.GET, result => {

                if (string.IsNullOrEmpty(result.Error))
                {
                    var jsonData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;

                    object data;
                    if (jsonData.TryGetValue("data", out data))
                    {
                        var likesList = (List<object>) data;

                        if (likesList.Count > 0)
                        {
                            StatsManager.Instance.LogEvent("fbFanPageLiked", new Dictionary<string, object>() {
                                { "playerLevel", User.Level.LevelNum.ToString() }
                            }, false, 0, true, 0, StatTarget.All);

                            User.UpdateResource(User.LastBundleConfig.GetGift("LikeReward"));
                            User.UpdateResource(new Resource(){ Name = "LikeRewardGranted", Count = 1});
                            resultCallback(true, User.LastBundleConfig.GetGift("LikeReward").Count);
                            return;
                        }
                    }
                }

                resultCallback(false, 0);
            });
        }
    }

    /// <summary>
    /// Whole days since install, rounded down: 2.7 days gives "2". Reading InstallDate.Value throws
    /// when the install date has no value.
    /// </summary>
    public string GetPlayerTenure()
    {
        return Math.Floor((DateTime.UtcNow - User.Stats.InstallDate.Value).TotalDays).ToString();

    }

    /// <summary>
    /// Pays the FBLoginReward gift once per user, guarded by the FBLoginRewardGranted resource, and
    /// returns its count. Later calls and logged-out players get 0.
    /// </summary>
    public double GrantLoginReward()
    {
        if (FB.IsLoggedIn && User.GetResource("FBLoginRewardGranted").Count < 1)
        {
            User.UpdateResource(User.LastBundleConfig.GetGift("FBLoginReward"));
            User.UpdateResource(new Resource(){ Name = "FBLoginRewardGranted", Count = 1});
            return User.LastBundleConfig.GetGift("FBLoginReward").Count;
        }
        return 0;
    }

    /// <summary>
    /// Ignores an instance already in the array, as judged by Equals; otherwise it appends by
    /// building a new array.
    /// </summary>
    public void AddPersistence(IPersistence persistence)
    {
        if (Persistence.Contains(persistence))
        {
            return;
        }

        List<IPersistence> persists = new List<IPersistence>(Persistence);

        persists.Add(persistence);

        Persistence = persists.ToArray();
    }
    #endregion
    #region Friends
    public static string FAN_PAGE_ID = "YOUR_FAN_PAGE_ID";

    public event Action<string> OnRewardLink;

    public void CheckDeepLink (FBResult response)
    {
        try
        {
            if (!string.IsNullOrEmpty(response.Text))
            {
                Uri appLinkUri = new Uri (response.Text);
                if (appLinkUri != null)
                {
                    if (appLinkUri.Host == "www.facebook.com")
                    {
                        if (FB.IsLoggedIn)
                        {
                            CheckFBRequests();
                        }
                        else
                        {
                            // The request check runs whatever the login outcome; CheckFBRequests
                            // itself does nothing while still logged out.
                            FB.Login("user_friends", (result) => {
                                CheckFBRequests();
                            });
                        }
                    }
                    else if (appLinkUri.Scheme == PlatformConstants.LINK_SCHEME)
                    {
                        var link = response.Text.Substring((PlatformConstants.LINK_SCHEME + "://").Length);

                        var bits = link.Split('/');

                        if (bits.Length >= 2)
                        {
                            if (bits[0] == "reward")
                            {
                                if (OnRewardLink != null)
                                {
                                    OnRewardLink(bits[1]);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Fetches pending app requests and only logs their IDs; nothing is granted or stored here.
    /// </summary>
    public void CheckFBRequests()
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me/apprequests", HttpMethod.GET, result => {

                if (string.IsNullOrEmpty(result.Error))
                {
                    var jsonData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
                    
                    object data;
                    if (jsonData.TryGetValue("data", out data))
                    {
                        var requestsList = (List<object>) data;

                        foreach (var request in requestsList)
                        {
                            Debug.Log("REQUEST: " + ((Dictionary<string, object>)request)["id"]);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Deletes the request first and grants the named gift only if deletion succeeds. On an error,
    /// or when logged out, the callback is not called.
    /// </summary>
    public void RedeemRequest(string id, string giftId, Action callback)
    {
        
        if (FB.IsLoggedIn)
        {
            FB.API(id, HttpMethod.DELETE, result => {
                if (string.IsNullOrEmpty(result.Error))
                {
                    User.UpdateResource(User.LastBundleConfig.GetGift(giftId));
                    callback();
                }
            });
        }
    }

    public event Action OnFBFriendsUpdated;

    /// <summary>
    /// Skips entries without an id; each other entry updates or adds a friend, and missing optional
    /// fields stay null or false. After the whole list is processed, the user is saved once and
    /// OnFBFriendsUpdated fires.
    /// </summary>
    public void UpdateFriends()
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me/friends?fields=installed,first_name,last_name,name,gender", HttpMethod.GET, result => {

                if (string.IsNullOrEmpty(result.Error))
                {
                    var jsonData = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;


                    object data;
                    if (jsonData.TryGetValue("data", out data))
                    {
                        var friendsList = (List<object>) data;

                        foreach(var item in friendsList)
                        {
                            var friendDictionary = item as Dictionary<string, object>;

                            string id = null;
                            string name = null;
                            string firstName = null;
                            string lastName = null;
                            string gender = null;
                            bool installed = false;

                            object tempObject;
                            
                            if (friendDictionary.TryGetValue ("id", out tempObject))
                            {
                                id = (string) tempObject;

                                if (friendDictionary.TryGetValue ("name", out tempObject))
                                {
                                    name = (string) tempObject;
                                }

                                if (friendDictionary.TryGetValue ("first_name", out tempObject))
                                {
                                    firstName = (string) tempObject;
                                }

                                if (friendDictionary.TryGetValue ("last_name", out tempObject))
                                {
                                    lastName = (string) tempObject;
                                }

                                if (friendDictionary.TryGetValue ("gender", out tempObject))
                                {
                                    gender = (string)tempObject;
                                }

                                if (friendDictionary.TryGetValue ("installed", out tempObject))
                                {
                                    installed = (bool) tempObject;
                                }
                                UpdateFriend(id, installed, name, firstName, lastName, gender);
                            }
                        }

                        Save();
                        if (OnFBFriendsUpdated != null)
                        {
                            OnFBFriendsUpdated();
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Excludes friends who already paid either bounty or have installed, and any whose LastInvite
    /// is not earlier than the current UTC time. Friends never invited are included.
    /// </summary>
    public List<FBFriend> GetValidInviteFriends()
    {
        var friendList = new List<FBFriend>();

        foreach (var friendId in User.FBFriends.Keys)
        {
            var friend = User.FBFriends[friendId];
            if (friend.CollectedInviteBounty || friend.CollectedInstallBounty || friend.Installed)
            {
                continue;
            }
			
			if (friend.LastInvite.HasValue && !(friend.LastInvite < ((DateTime.UtcNow - TimeSpan.FromDays(0)))))
			{
                continue;
			}

            friendList.Add(friend);
        }

        return friendList;
    }

    /// <summary>
    /// Creates the entry on first sight and overwrites the name fields on every call. Installed is
    /// only ever set to true here. The install bounty is paid once, and only for a friend who was
    /// invited, has a bounty named and has collected neither bounty. Its count is also added to
    /// InviteBountyTotal.
    /// </summary>
    public void UpdateFriend(string id, bool installed, string name, string fname, string lname, string gender)
    {
        FBFriend friend;
        if (User.FBFriends.ContainsKey(id))
        {
            friend = User.FBFriends[id];
        }
        else
        {
            friend = new FBFriend () { ID = id };
            User.FBFriends[id] = friend;
        }

        friend.Name = name;
        friend.FirstName = fname;
        friend.LastName = lname;
        friend.Gender = gender;
        if (installed)
        {
            friend.Installed = true;

            if (friend.LastInvite.HasValue && !string.IsNullOrEmpty(friend.InstallBounty) && !friend.CollectedInstallBounty && !friend.CollectedInviteBounty)
            {
                User.UpdateResource(User.LastBundleConfig.GetGift(friend.InstallBounty));
                User.GetResource("InviteBountyTotal").Count += User.LastBundleConfig.GetGift(friend.InstallBounty).Count;
                friend.CollectedInstallBounty = true;
            }
        }
    }

    #endregion

    /// <summary>
    /// Picks the level's multiplier by the ExpSpeed variant: 1 and 2 select their own column, and
    /// anything else selects ExpMultiplier0. Results outside 1 to 3 fall back to 1.0, so 0.5 and
    /// 3.5 both become 1.0 while 2.0 is kept. With no user it returns 1.0.
    /// </summary>
    public double GetExpMultiplier()
    {
        double multiplier = 1.0;

        if (User != null)
        {
            var variant = GetExperiment("ExpSpeed");

            switch (variant)
            {
                case 1:
                    multiplier = User.Level.ExpMultiplier1;
                    break;
                case 2:
                    multiplier = User.Level.ExpMultiplier2;
                    break;
                default:
                    multiplier = User.Level.ExpMultiplier0;
                    break;
            }
        }
        
        if (multiplier < 1.0)
        {
            multiplier = 1.0;
        }

        if (multiplier > 3.0)
        {
            multiplier = 1.0;
        }

        return multiplier;
    }

    /// <summary>
    /// When the current level is below the highest level ever granted, Exp is raised to that
    /// level's required amount. If no level entry matches, nothing changes.
    /// </summary>
    public void CheckPlayerLevelFallback()
    {
        if (User.Level.LevelNum < User.HighestGrantedLevel)
        {
            Level level = GameConfig.Instance.Levels.Find(l => l.LevelNum == User.HighestGrantedLevel);

            if (level != null)
            {
                User.Exp = level.RequiredExp;
            }
        }
    }
}

/// <summary>
/// Purchase details for a failed payment, written into the support diagnostics by
/// EncodeSupportData.
/// </summary>
public class PurchaseFailedPayload
{
    public string PackageName {get;set;}
    public DateTime PurchaseTime {get;set;}
    public string TimeZone {get;set;}

}

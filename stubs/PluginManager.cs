// Stand-in for the company plug-in manager: remote and local settings, store, ads, rate prompt, popups,
// game service sign-in, leaderboards, achievements, cloud saves, analytics and the share panel.
// Settings come from PluginManagerSettings.txt beside this assembly (or the file named by the environment
// variable PLUGIN_MANAGER_SETTINGS). What the servers would hold is kept in files under
// Application.persistentDataPath (leaderboards.txt, achievements.txt, cloud/<name>). Native dialogs are
// stand-in dialogs answered by the host. The store never takes money: a purchase fails unless a test's own
// call to CompletePurchaseForTest pays it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public enum BannerPosition
{
    bottom_center
}

public enum LeaderboardTimeScope
{
    all
}

public enum PMFunctionality
{
    more_games,
    game_center
}

public enum PMGameState
{
    gameplay,
    main_menu,
    store
}

public class PluginManager : MonoBehaviour
{
    public static event Action PluginManagerIsReadyEvent;
    public static event Action BackFromBackgroundEvent;
    public static event Action DisableAllTouchesEvent;
    public static event Action EnableAllTouchesEvent;

    public static event Action<string> PurchaseInappSucesfullEvent;
    public static event Action<string> PurchaseInappFailEvent;
    public static event Action RestoreInappsSuccessfullEvent;
    public static event Action RestoreInappsFailEvent;

    // The int is the reward the ad network grants; no network is configured here, so it is 0 (the
    // game pays its own reward and ignores it, as its editor path passing 0 shows).
    public static event Action<int> VideoWatchedWithSuccessEvent;
    public static event Action VideoWatchingCaneceledEvent;
    public static event Action FailWhileWathchingVideoEvent;

    public static event Action RateThisAppWasOpenEvent;
    public static event Action RateThisAppSuccessEvent;
    public static event Action RateThisAppFailEvent;

    public static event Action<string> PopupButtonClickEvent;

    public static event Action LoginInGCSuccessfullEvent;
    public static event Action LoginInGCFailEvent;

    public static event Action SaveCloudSuccessEvent;
    public static event Action SaveCloudFailEvent;
    public static event Action<byte[]> LoadCloudSuccessEvent;
    public static event Action LoadCloudFailEvent;
    public static event Action<string> SelectCloudSuccessEvent;
    public static event Action SelectCloudFailEvent;
    // Raised by the service's own check of the cloud copy; nothing in the game asks for one, so the
    // stand-in never raises them.
    public static event Action<int> CheckCloudSuccessEvent;
    public static event Action CheckCloudFailEvent;

    public static PluginManager Instance { get; private set; }

    // Settings read by StartPluginManager: section -> key -> value.
    static Dictionary<string, Dictionary<string, string>> settings = new Dictionary<string, Dictionary<string, string>>();
    static string[] products = new string[0];
    static bool startRequested;
    // Sign-in belongs to the device: it holds for the data folder it was made in, across scene loads,
    // and a new process starts signed out.
    static string signedInDataPath;

    // State of this run of the scene (reset when the scene's component wakes).
    static bool ready;
    static bool adsBlocked;
    static int openDialogs;
    static HashSet<string> cachedAds = new HashSet<string>();
    static HashSet<string> pendingPurchases = new HashSet<string>();

    void Awake()
    {
        Instance = this;
        ready = false;
        adsBlocked = false;
        openDialogs = 0;
        cachedAds.Clear();
        pendingPurchases.Clear();
    }

    void OnDestroy()
    {
        ready = false;
    }

    void Update()
    {
        if (startRequested)
        {
            startRequested = false;
            ready = true;
            Console.WriteLine("[PluginManager] ready");
            if (PluginManagerIsReadyEvent != null)
                PluginManagerIsReadyEvent();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause && BackFromBackgroundEvent != null)
            BackFromBackgroundEvent();
    }

    static void NextFrame(Action action)
    {
        Instance.StartCoroutine(RunNextFrame(action));
    }

    static IEnumerator RunNextFrame(Action action)
    {
        yield return null;
        action();
    }

    // Opens a stand-in dialog; touches are off while any of these dialogs waits.
    static void OpenDialog(string title, string text, string[] choices, Action<string> onAnswer)
    {
        openDialogs++;
        if (DisableAllTouchesEvent != null)
            DisableAllTouchesEvent();
        StandInDialog.Open(title, text, choices, choice =>
        {
            openDialogs--;
            onAnswer(choice);
            if (openDialogs <= 0)
            {
                openDialogs = 0;
                if (EnableAllTouchesEvent != null)
                    EnableAllTouchesEvent();
            }
        });
    }

    #region settings

    public static bool IsPluginManagerReady
    {
        get { return ready; }
    }

    public static void StartPluginManager()
    {
        string path = Environment.GetEnvironmentVariable("PLUGIN_MANAGER_SETTINGS");
        if (string.IsNullOrEmpty(path))
            path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PluginManager).Assembly.CodeBase).LocalPath), "PluginManagerSettings.txt");
        settings = new Dictionary<string, Dictionary<string, string>>();
        Dictionary<string, string> section = null;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                section = new Dictionary<string, string>();
                settings[line.Substring(1, line.Length - 2).Trim()] = section;
                continue;
            }
            int eq = line.IndexOf('=');
            if (section == null || eq < 0)
                continue;
            section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        Console.WriteLine("[PluginManager] settings read from " + path);
        startRequested = true;
    }

    static string Setting(string section, string key)
    {
        Dictionary<string, string> values;
        string value;
        if (settings.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            return value;
        return null;
    }

    static bool SettingIsTrue(string section, string key)
    {
        return string.Equals(Setting(section, key), "true", StringComparison.OrdinalIgnoreCase);
    }

    public static string GetRemoteParameter(string key)
    {
        return Setting("remote", key);
    }

    public static string GetLocalParameter(string key)
    {
        return Setting("local", key);
    }

    public static string GetAppLink()
    {
        return Setting("local", "appLink");
    }

    public static bool IsInReview()
    {
        return SettingIsTrue("review", "in_review");
    }

    public static bool IsFunctionalityEnable(PMFunctionality functionality)
    {
        return SettingIsTrue("functionalities", functionality.ToString());
    }

    public static bool AppIsInstalled(string appId)
    {
        return SettingIsTrue("installed_apps", appId);
    }

    public static void SetGameState(PMGameState state)
    {
    }

    public static bool CashPlayIsGameInProgress()
    {
        return false;
    }

    #endregion

    #region store

    public static void InitInapps(string[] productIds)
    {
        products = productIds;
        Console.WriteLine("[Store] products: " + string.Join(", ", products));
    }

    // [prices] lines are `productId=price;currency code;formatted price`.
    static string[] PriceParts(string productId)
    {
        string value = Setting("prices", productId);
        if (value == null)
            return new string[] { "", "", "" };
        return value.Split(';').Select(p => p.Trim()).ToArray();
    }

    public static string GetInappPrice(string productId, out string currencyCode)
    {
        string[] parts = PriceParts(productId);
        currencyCode = parts[1];
        return parts[0];
    }

    public static string GetInappFormattedPrice(string productId)
    {
        return PriceParts(productId)[2];
    }

    public static string GetInappPriceWithoutSpecialCharacters(string productId)
    {
        string[] parts = PriceParts(productId);
        return (parts[0] + " " + parts[1]).Trim();
    }

    public static void BuyInapp(string productId, bool consumable)
    {
        Console.WriteLine("[Store] purchase request: " + productId + (consumable ? " (consumable)" : "") + ", price " + GetInappFormattedPrice(productId));
        pendingPurchases.Add(productId);
        NextFrame(() =>
        {
            if (!pendingPurchases.Remove(productId))
                return;
            Console.WriteLine("[Store] purchase of " + productId + " failed: not paid");
            if (PurchaseInappFailEvent != null)
                PurchaseInappFailEvent(productId);
        });
    }

    /// <summary>For tests only: the user pays for productId (a waiting request for it is the one paid).</summary>
    public static void CompletePurchaseForTest(string productId)
    {
        pendingPurchases.Remove(productId);
        Console.WriteLine("[Store] purchase of " + productId + " paid");
        if (PurchaseInappSucesfullEvent != null)
            PurchaseInappSucesfullEvent(productId);
    }

    // Nothing was ever bought here, so the restore ends normally with nothing to restore.
    public static void RestoreInapps()
    {
        Console.WriteLine("[Store] restore purchases");
        NextFrame(() =>
        {
            Console.WriteLine("[Store] restore finished: nothing to restore");
            if (RestoreInappsSuccessfullEvent != null)
                RestoreInappsSuccessfullEvent();
        });
    }

    public static void DisplayAppInStore(string appId)
    {
        Console.WriteLine("[Store] open page " + appId);
    }

    #endregion

    #region ads

    static bool AdBlocked(string what)
    {
        if (adsBlocked)
            Console.WriteLine("[Ads] blocked: " + what);
        return adsBlocked;
    }

    public static void BlockAllAds()
    {
        adsBlocked = true;
        Console.WriteLine("[Ads] all ads blocked");
    }

    public static void UnlockAllAds()
    {
        adsBlocked = false;
        Console.WriteLine("[Ads] ads unlocked");
    }

    public static void ShowBannerWithVariant(string variant, BannerPosition position)
    {
        if (AdBlocked("banner " + variant))
            return;
        Console.WriteLine("[Ads] banner " + variant + " shown at " + position);
    }

    public static void HideBanner()
    {
        Console.WriteLine("[Ads] banner hidden");
    }

    public static void CacheAdWithVariant(string variant)
    {
        if (AdBlocked("cache " + variant))
            return;
        cachedAds.Add(variant);
        Console.WriteLine("[Ads] cached " + variant);
    }

    public static void ShowCachedAdWithVariant(string variant)
    {
        if (AdBlocked("show " + variant))
            return;
        if (cachedAds.Remove(variant))
            Console.WriteLine("[Ads] showing " + variant);
        else
            Console.WriteLine("[Ads] " + variant + " not cached: nothing shown");
    }

    public static void RegisterInteractiveIconPlace(int x, int y, int size)
    {
        if (AdBlocked("icon place"))
            return;
        Console.WriteLine("[Ads] icon place at " + x + ", " + y + " size " + size);
    }

    public static void UnregisterAllInteractiveIconPlaces(float timeToHide)
    {
        Console.WriteLine("[Ads] icon places removed (hidden in " + timeToHide.ToString(CultureInfo.InvariantCulture) + " s)");
    }

    public static void ShowOfferWall(string variant)
    {
        if (AdBlocked("offer wall " + variant))
            return;
        Console.WriteLine("[Ads] offer wall " + variant);
    }

    public static void ShowMoreGames()
    {
        Console.WriteLine("[Ads] more games");
    }

    // The interstitial prompt of the ad network: none is configured here, so nothing is shown.
    public static bool ShowAidemPrompt()
    {
        return false;
    }

    public static bool ShowAidemPrompt(bool now)
    {
        return false;
    }

    public static bool IsAnyVideoAdAvaileable(string variant)
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static void ShowVideoForCoin(string variant)
    {
        Console.WriteLine("[Ads] rewarded video " + variant);
        OpenDialog("Rewarded video", variant, new string[] { "watched", "canceled", "failed" }, choice =>
        {
            if (choice == "watched")
            {
                if (VideoWatchedWithSuccessEvent != null)
                    VideoWatchedWithSuccessEvent(0);
            }
            else if (choice == "canceled")
            {
                if (VideoWatchingCaneceledEvent != null)
                    VideoWatchingCaneceledEvent();
            }
            else if (FailWhileWathchingVideoEvent != null)
                FailWhileWathchingVideoEvent();
        });
    }

    #endregion

    #region rate, popups, share, analytics

    public static void ShowRateThisApp()
    {
        if (RateThisAppWasOpenEvent != null)
            RateThisAppWasOpenEvent();
        OpenDialog("Rate this app", "Do you like the game? Rate it in the store.", new string[] { "rate", "later" }, choice =>
        {
            if (choice == "rate")
            {
                DisplayAppInStore(GetLocalParameter("appId"));
                if (RateThisAppSuccessEvent != null)
                    RateThisAppSuccessEvent();
            }
            else if (RateThisAppFailEvent != null)
                RateThisAppFailEvent();
        });
    }

    public static void CloseRateThisApp()
    {
        Console.WriteLine("[Rate] rate prompt closed");
    }

    public static void ShowPopup(string title, string text, string button)
    {
        ShowPopup(title, text, new string[] { button });
    }

    public static void ShowPopup(string title, string text, string[] buttons)
    {
        OpenDialog(title, text, buttons, choice =>
        {
            if (PopupButtonClickEvent != null)
                PopupButtonClickEvent(choice);
        });
    }

    public static void OpenSharePanel(string text, Texture2D image, string title)
    {
        Console.WriteLine("[Share] " + title + ": " + text + " (image: " + image.EncodeToPNG().Length + " bytes PNG)");
    }

    public static void LogEvent(string name)
    {
        Console.WriteLine("[Analytics] " + name);
    }

    public static void LogEvent(string name, Dictionary<string, string> parameters)
    {
        Console.WriteLine("[Analytics] " + name + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
    }

    #endregion

    #region sign-in, leaderboards, achievements

    public static bool GameCenterIsSignedIn()
    {
        return signedInDataPath == Application.persistentDataPath;
    }

    public bool gameCenterIsSignedIn()
    {
        return GameCenterIsSignedIn();
    }

    public void GameCenterLogIn()
    {
        OpenDialog("Sign in", "Sign in to the game service?", new string[] { "sign in", "cancel" }, choice =>
        {
            if (choice == "sign in")
            {
                signedInDataPath = Application.persistentDataPath;
                Console.WriteLine("[GameService] signed in");
                if (LoginInGCSuccessfullEvent != null)
                    LoginInGCSuccessfullEvent();
            }
            else
            {
                Console.WriteLine("[GameService] sign-in canceled");
                if (LoginInGCFailEvent != null)
                    LoginInGCFailEvent();
            }
        });
    }

    public void GameCenterLogOut()
    {
        signedInDataPath = null;
        Console.WriteLine("[GameService] signed out");
    }

    // A file of `name=value` lines under persistentDataPath.
    static Dictionary<string, float> ReadValues(string fileName)
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq)] = float.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
            }
        }
        return values;
    }

    static void WriteValues(string fileName, Dictionary<string, float> values)
    {
        File.WriteAllLines(Path.Combine(Application.persistentDataPath, fileName),
            values.Select(v => v.Key + "=" + v.Value.ToString(CultureInfo.InvariantCulture)).ToArray());
    }

    public static void ReportScore(int score, string leaderboard)
    {
        Dictionary<string, float> best = ReadValues("leaderboards.txt");
        float old;
        if (!best.TryGetValue(leaderboard, out old) || score > old)
        {
            best[leaderboard] = score;
            WriteValues("leaderboards.txt", best);
        }
        Console.WriteLine("[Leaderboard] " + leaderboard + ": reported " + score + ", best " + best[leaderboard]);
    }

    public static void ShowLeaderboard(string leaderboard, LeaderboardTimeScope scope)
    {
        float score;
        if (ReadValues("leaderboards.txt").TryGetValue(leaderboard, out score))
            Console.WriteLine("[Leaderboard] " + leaderboard + " (" + scope + "): best " + score);
        else
            Console.WriteLine("[Leaderboard] " + leaderboard + " (" + scope + "): no score yet");
    }

    public static void ShowLeaderboards(LeaderboardTimeScope scope)
    {
        Dictionary<string, float> best = ReadValues("leaderboards.txt");
        if (best.Count == 0)
            Console.WriteLine("[Leaderboard] no score yet");
        foreach (KeyValuePair<string, float> entry in best)
            Console.WriteLine("[Leaderboard] " + entry.Key + " (" + scope + "): best " + entry.Value);
    }

    public static void ReportAchievement(string id, float progress)
    {
        Dictionary<string, float> achievements = ReadValues("achievements.txt");
        float old;
        achievements.TryGetValue(id, out old);
        achievements[id] = Math.Min(100f, old + progress);
        WriteValues("achievements.txt", achievements);
        Console.WriteLine("[Achievements] " + id + ": " + achievements[id].ToString(CultureInfo.InvariantCulture) + "%");
    }

    public static bool IsAchievementReached(string id)
    {
        float progress;
        return ReadValues("achievements.txt").TryGetValue(id, out progress) && progress >= 100f;
    }

    public static void ShowAchievements()
    {
        Dictionary<string, float> achievements = ReadValues("achievements.txt");
        if (achievements.Count == 0)
            Console.WriteLine("[Achievements] none yet");
        foreach (KeyValuePair<string, float> entry in achievements)
            Console.WriteLine("[Achievements] " + entry.Key + ": " + entry.Value.ToString(CultureInfo.InvariantCulture) + "%"
                + (entry.Value >= 100f ? " (reached)" : ""));
    }

    #endregion

    #region cloud

    // The cloud copy needs a signed-in player, as the service does.
    static string CloudFolder
    {
        get
        {
            string folder = Path.Combine(Application.persistentDataPath, "cloud");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public static void SaveGame(string name, byte[] data)
    {
        if (!GameCenterIsSignedIn())
        {
            Console.WriteLine("[Cloud] save " + name + " failed: not signed in");
            NextFrame(() => { if (SaveCloudFailEvent != null) SaveCloudFailEvent(); });
            return;
        }
        File.WriteAllBytes(Path.Combine(CloudFolder, name), data);
        Console.WriteLine("[Cloud] saved " + name + ": " + data.Length + " bytes");
        NextFrame(() => { if (SaveCloudSuccessEvent != null) SaveCloudSuccessEvent(); });
    }

    public static void LoadGameData(string name)
    {
        if (!GameCenterIsSignedIn())
        {
            Console.WriteLine("[Cloud] load " + name + " failed: not signed in");
            NextFrame(() => { if (LoadCloudFailEvent != null) LoadCloudFailEvent(); });
            return;
        }
        string path = Path.Combine(CloudFolder, name);
        byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        Console.WriteLine("[Cloud] loaded " + name + ": " + data.Length + " bytes");
        NextFrame(() => { if (LoadCloudSuccessEvent != null) LoadCloudSuccessEvent(data); });
    }

    public static void ShowSelectUI()
    {
        if (!GameCenterIsSignedIn())
        {
            Console.WriteLine("[Cloud] saved games screen: not signed in");
            NextFrame(() => { if (SelectCloudFailEvent != null) SelectCloudFailEvent(); });
            return;
        }
        List<string> choices = Directory.GetFiles(CloudFolder).Select(f => Path.GetFileName(f)).OrderBy(f => f, StringComparer.Ordinal).ToList();
        choices.Add("cancel");
        OpenDialog("Saved games", "Choose a saved game", choices.ToArray(), choice =>
        {
            if (choice == "cancel")
            {
                if (SelectCloudFailEvent != null)
                    SelectCloudFailEvent();
            }
            else if (SelectCloudSuccessEvent != null)
                SelectCloudSuccessEvent(choice);
        });
    }

    #endregion
}

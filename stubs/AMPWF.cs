// Stand-in for the multiplayer plug-in (duels against recorded ghosts) and its game server.
// The player logs in as a guest; what the server would hold (open battles, won duels, best score) is kept
// in Application.persistentDataPath/ampwf_battles.txt; the battles screen is a stand-in dialog.
// Results of the battles screen and the login reach the game from AMPWFManager's Update, a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public delegate void AMPWFPlayChallengeHandler(bool isChallenged, string category, string primaryData, string additionalData, float? score, string opponentName, Sprite profilePicture);

public enum AMPWFTrackingType
{
    NewBattle,
    AcceptBattle
}

public enum AMPWFAchievementType
{
    FacebookLogin,
    InvitedFriends,
    PlayWithYourself,
    RandomBattlesOpened,
    RoundsPlayedWithFriends,
    RoundsWon,
    PlayInvitedGame
}

public static class AMPWFUtil
{
    // The stand-in has no social network: the player is always a guest.
    public static bool IsLoggedInToFB()
    {
        return false;
    }
}

public class AMPWFHandler
{
    internal const string GuestName = "Guest";

    static readonly AMPWFHandler instance = new AMPWFHandler();
    static bool pushStartsGame = true;

    public static AMPWFHandler Instance
    {
        get { return instance; }
    }

    public int ghostVersion;

    public static event Action AMPWFInitializedEvent;
    public static event Action DisableTouchesInGame;
    public static event Action EnableTouchesInGame;
    public static event Action<AMPWFAchievementType, int> AchievementEvent;
    public static event Action<AMPWFTrackingType> TrackingEvent;

    public static void StartAMPWFManager(AMPWFPlayChallengeHandler onPlayChallenge, Action onBackFromBattlesScreen)
    {
        if (AMPWFManager.Instance == null)
        {
            new GameObject("AMPWFManager").AddComponent<AMPWFManager>();
        }
        AMPWFManager.Instance.onPlayChallenge = onPlayChallenge;
        AMPWFManager.Instance.onBackFromBattlesScreen = onBackFromBattlesScreen;
    }

    public static bool IsInitialized()
    {
        return AMPWFManager.Instance != null && AMPWFManager.Instance.isAmpwfInitialized;
    }

    public static bool IsLoggedIn()
    {
        return IsInitialized() && AMPWFManager.Instance.isLoggedInAsGuest;
    }

    public static int? GetBattleCount()
    {
        if (!IsLoggedIn())
        {
            return null;
        }
        return AMPWFServer.Load().battles.Count;
    }

    public static void ShowMultiplayerScreen()
    {
        AMPWFManager manager = AMPWFManager.Instance;
        List<AMPWFServer.Battle> battles = AMPWFServer.Load().battles;
        List<string> choices = new List<string>();
        StringBuilder text = new StringBuilder();
        choices.Add("new");
        for (int i = 0; i < battles.Count; i++)
        {
            choices.Add("accept " + (i + 1));
            text.Append((i > 0 ? "; " : "") + (i + 1) + ". " + battles[i].player + ", " + battles[i].scoreText);
        }
        choices.Add("back");
        if (battles.Count == 0)
        {
            text.Append("no open battles");
        }

        if (DisableTouchesInGame != null)
        {
            DisableTouchesInGame();
        }
        StandInDialog.Open("Battles", text.ToString(), choices.ToArray(), answer =>
        {
            manager.Later(() =>
            {
                if (EnableTouchesInGame != null)
                {
                    EnableTouchesInGame();
                }
                if (answer == "back")
                {
                    manager.acceptedBattle = null;
                    manager.onBackFromBattlesScreen();
                }
                else if (answer == "new")
                {
                    manager.acceptedBattle = null;
                    RaiseTracking(AMPWFTrackingType.NewBattle);
                    manager.onPlayChallenge(false, "open", null, null, null, null, null);
                }
                else
                {
                    AMPWFServer.Battle b = battles[int.Parse(answer.Substring("accept ".Length)) - 1];
                    manager.acceptedBattle = b;
                    RaiseTracking(AMPWFTrackingType.AcceptBattle);
                    manager.onPlayChallenge(true, b.category, b.primaryData, b.additionalData, b.score, b.player, null);
                }
            });
        });
    }

    public static void ReportDuelScore(int score, string scoreText, string category, string primaryData, string additionalData)
    {
        AMPWFManager manager = AMPWFManager.Instance;
        AMPWFServer server = AMPWFServer.Load();
        if (manager.acceptedBattle == null)
        {
            AMPWFServer.Battle b = new AMPWFServer.Battle();
            b.player = GuestName;
            b.category = category;
            b.score = score;
            b.scoreText = scoreText;
            b.primaryData = primaryData;
            b.additionalData = additionalData;
            server.battles.Add(b);
            server.Save();
            Console.WriteLine("[AMPWF] new battle opened: " + b.player + ", " + scoreText + ", category " + category
                + ", primary data " + primaryData + " (open battles: " + server.battles.Count + ")");
            return;
        }

        AMPWFServer.Battle accepted = manager.acceptedBattle;
        manager.acceptedBattle = null;
        server.battles.Remove(server.Find(accepted));
        bool won = score > accepted.score;
        if (won)
        {
            server.wins++;
        }
        server.Save();
        Console.WriteLine("[AMPWF] battle closed: " + scoreText + " against " + accepted.player + "'s " + accepted.scoreText
            + ": " + (won ? "won" : "lost") + " (won duels: " + server.wins + ", open battles: " + server.battles.Count + ")");
        if (won && AchievementEvent != null)
        {
            AchievementEvent(AMPWFAchievementType.RoundsWon, server.wins);
        }
    }

    public static void ReportHighscore(int score, string scoreText, string category, string primaryData, string additionalData)
    {
        AMPWFServer server = AMPWFServer.Load();
        if (score > server.best)
        {
            server.best = score;
            server.bestText = scoreText;
            server.Save();
        }
        Console.WriteLine("[AMPWF] highscore reported: " + scoreText + ", category " + category + " (best: " + server.bestText + ")");
    }

    public static void ChallangeAFriend()
    {
        AMPWFServer server = AMPWFServer.Load();
        Console.WriteLine("[AMPWF] invitation: \"" + GuestName + " challenges you to a duel! Beat my "
            + (server.best > 0 ? server.bestText : "score") + ".\"");
    }

    public static void AllowPushStartsGame(bool allow)
    {
        if (pushStartsGame != allow)
        {
            pushStartsGame = allow;
            Console.WriteLine("[AMPWF] a push notification may start a game: " + allow);
        }
    }

    internal static void RaiseInitialized()
    {
        if (AMPWFInitializedEvent != null)
        {
            AMPWFInitializedEvent();
        }
    }

    static void RaiseTracking(AMPWFTrackingType t)
    {
        if (TrackingEvent != null)
        {
            TrackingEvent(t);
        }
    }
}

// The plug-in's object in the scene: the guest session, and the callbacks it runs a frame later.
public class AMPWFManager : MonoBehaviour
{
    static AMPWFManager instance;

    public static AMPWFManager Instance
    {
        get { return instance; }
    }

    public bool isAmpwfInitialized { get; private set; }
    public bool isLoggedInAsGuest { get; private set; }
    public bool multiplayerBlocked { get; private set; }

    internal AMPWFPlayChallengeHandler onPlayChallenge;
    internal Action onBackFromBattlesScreen;
    internal AMPWFServer.Battle acceptedBattle;
    readonly List<Action> pending = new List<Action>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    internal void Later(Action action)
    {
        pending.Add(action);
    }

    void Update()
    {
        if (!isAmpwfInitialized)
        {
            isAmpwfInitialized = true;
            isLoggedInAsGuest = true;
            multiplayerBlocked = false;
            Console.WriteLine("[AMPWF] logged in as a guest: " + AMPWFHandler.GuestName);
            AMPWFHandler.RaiseInitialized();
        }
        List<Action> due = new List<Action>(pending);
        pending.Clear();
        foreach (Action action in due)
        {
            action();
        }
    }
}

// The game server's data: one line a record, tab-separated, fields escaped.
//   wins <n> | best <score> <scoreText> | battle <player> <category> <score> <scoreText> <primaryData> <additionalData>
class AMPWFServer
{
    internal class Battle
    {
        public string player;
        public string category;
        public float score;
        public string scoreText;
        public string primaryData;
        public string additionalData;
    }

    public int wins;
    public int best;
    public string bestText = "";
    public readonly List<Battle> battles = new List<Battle>();

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "ampwf_battles.txt"); }
    }

    public static AMPWFServer Load()
    {
        AMPWFServer server = new AMPWFServer();
        if (!File.Exists(FilePath))
        {
            return server;
        }
        foreach (string line in File.ReadAllLines(FilePath))
        {
            string[] f = line.Split('\t');
            for (int i = 0; i < f.Length; i++)
            {
                f[i] = PlayerPrefs.Unescape(f[i]);
            }
            if (f[0] == "wins")
            {
                server.wins = int.Parse(f[1]);
            }
            else if (f[0] == "best")
            {
                server.best = int.Parse(f[1]);
                server.bestText = f[2];
            }
            else if (f[0] == "battle")
            {
                Battle b = new Battle();
                b.player = f[1];
                b.category = f[2];
                b.score = float.Parse(f[3], System.Globalization.CultureInfo.InvariantCulture);
                b.scoreText = f[4];
                b.primaryData = f[5].Length > 0 ? f[5] : null;
                b.additionalData = f[6].Length > 0 ? f[6] : null;
                server.battles.Add(b);
            }
        }
        return server;
    }

    public void Save()
    {
        List<string> lines = new List<string>();
        lines.Add(Line("wins", wins.ToString()));
        lines.Add(Line("best", best.ToString(), bestText));
        foreach (Battle b in battles)
        {
            lines.Add(Line("battle", b.player, b.category, b.score.ToString(System.Globalization.CultureInfo.InvariantCulture),
                b.scoreText, b.primaryData, b.additionalData));
        }
        File.WriteAllLines(FilePath, lines.ToArray());
    }

    // The stored battle with the same fields (the file is read afresh on each call).
    public Battle Find(Battle b)
    {
        return battles.Find(x => x.player == b.player && x.category == b.category && x.score == b.score
            && x.scoreText == b.scoreText && x.primaryData == b.primaryData && x.additionalData == b.additionalData);
    }

    static string Line(params string[] fields)
    {
        string[] escaped = new string[fields.Length];
        for (int i = 0; i < fields.Length; i++)
        {
            escaped[i] = PlayerPrefs.Escape(fields[i] ?? "");
        }
        return string.Join("\t", escaped);
    }
}

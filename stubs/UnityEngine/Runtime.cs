// Stand-in for the engine's static services: Time, Input, Screen, Application, PlayerPrefs, Random,
// Debug and Resources. The host sets input, screen size and reachability; PlayerPrefs live in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        static double scaledClock;
        static double realClock;

        public static float time { get { return (float)scaledClock; } }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Read-only here and tied to the engine's step length; in Unity fixedDeltaTime can also be
        /// set.
        /// </summary>
        public static float fixedDeltaTime { get { return Engine.FrameSeconds; } }
        public static float realtimeSinceStartup { get { return (float)realClock; } }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Advance(double scaled, double real)
        {
            scaledClock += scaled;
            realClock += real;
        }

        internal static void Rewind()
        {
            scaledClock = 0;
            realClock = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333
    }

    public static class Input
    {
        static bool mouseHeld, mouseWasHeld, mouseDown, mouseUp;
        static Vector3 mousePos;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysWereHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static int touchesNext;
        static int touches;

        public static bool multiTouchEnabled { get; set; }

        public static Vector3 mousePosition { get { return mousePos; } }

        public static int touchCount { get { return touches; } }

        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>Host: mouse button 0 held or not, and the pointer, for the next frames.</summary>
        public static void SetMouse(bool held, Vector3 screenPosition)
        {
            mouseHeld = held;
            mousePos = screenPosition;
        }

        /// <summary>Host: a key held or not for the next frames.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                keysHeld.Add(key);
            else
                keysHeld.Remove(key);
        }

        /// <summary>Host: touchCount for the next frame only.</summary>
        public static void SetTouchCount(int n)
        {
            touchesNext = n;
        }

        internal static void BeginFrame()
        {
            mouseDown = mouseHeld && !mouseWasHeld;
            mouseUp = !mouseHeld && mouseWasHeld;
            mouseWasHeld = mouseHeld;
            keysDown.Clear();
            keysUp.Clear();
            foreach (KeyCode k in keysHeld)
            {
                if (!keysWereHeld.Contains(k))
                    keysDown.Add(k);
            }
            foreach (KeyCode k in keysWereHeld)
            {
                if (!keysHeld.Contains(k))
                    keysUp.Add(k);
            }
            keysWereHeld.Clear();
            keysWereHeld.UnionWith(keysHeld);
            touches = touchesNext;
            touchesNext = 0;
        }

        internal static void EndFrame()
        {
            mouseDown = false;
            mouseUp = false;
            keysDown.Clear();
            keysUp.Clear();
            touches = 0;
        }

        internal static void Clear()
        {
            mouseHeld = mouseWasHeld = false;
            mousePos = Vector3.zero;
            keysHeld.Clear();
            keysWereHeld.Clear();
            touchesNext = 0;
            EndFrame();
        }
    }

    public static class Screen
    {
        static int w = 640;
        static int h = 1136;

        /// <summary>
        /// Both sizes can be assigned here; in Unity they are read-only and follow the real screen.
        /// </summary>
        public static int width { get { return w; } set { w = value; } }
        public static int height { get { return h; } set { h = value; } }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Always false, as in a built player; Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        /// <summary>
        /// Settable here for the host; in Unity this property is read-only.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get { return reachability; }
            set { reachability = value; }
        }

        public static int targetFrameRate { get; set; }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else &lt;LocalApplicationData&gt;/game-data; the folder is created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(int index)
        {
            Engine.LoadLevel(index);
        }

        /// <summary>
        /// Only prints the URL; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
        }

        /// <summary>
        /// Prints and raises a flag on the Engine; nothing here ends the process, whereas Unity's
        /// Quit closes the player.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> store;

        static Dictionary<string, object> Store
        {
            get
            {
                if (store == null)
                    Load();
                return store;
            }
        }

        internal static void Reload()
        {
            store = null;
        }

        public static bool HasKey(string key) { return Store.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Store.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteKey(string key)
        {
            Store.Remove(key);
            Save();
        }

        /// <summary>
        /// Every Set and DeleteKey rewrites the whole file at once; Unity writes preferences to
        /// disk on quit or on PlayerPrefs.Save, which this class does not offer.
        /// </summary>
        static void Set(string key, object value)
        {
            Store[key] = value;
            Save();
        }

        // One line a key: type (i, f, s), tab, key, tab, value; backslash, tab and newlines escaped
        // (Escape and Unescape also serve the multiplayer stand-in's file).
        static void Load()
        {
            store = new Dictionary<string, object>();
            string file = Path.Combine(Application.persistentDataPath, FileName);
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                if (parts[0] == "i")
                    store[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (parts[0] == "f")
                    store[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else
                    store[key] = value;
            }
        }

        static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in store)
            {
                string type = kv.Value is int ? "i" : (kv.Value is float ? "f" : "s");
                string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), sb.ToString(), new UTF8Encoding(false));
        }

        internal static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        internal static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'r' ? '\r' : n == 'n' ? '\n' : n);
                }
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }

    /// <summary>Own xorshift generator: the same seed gives the same sequence.</summary>
    public static class Random
    {
        static int seedValue = 1;
        static uint state = Scramble(1);

        public static int seed
        {
            get { return seedValue; }
            set
            {
                seedValue = value;
                state = Scramble(value);
            }
        }

        static uint Scramble(int s)
        {
            uint x = (uint)s * 2654435761u + 0x9E3779B9u;
            return x == 0 ? 0x6D2B79F5u : x;
        }

        static uint Next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return state;
        }

        /// <summary>min inclusive, max exclusive; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return (int)(min + (long)(Next() % (uint)((long)max - min)));
        }

        /// <summary>Both ends inclusive.</summary>
        public static float Range(float min, float max)
        {
            float t = (Next() & 0xFFFFFF) / (float)0xFFFFFF;
            return min + (max - min) * t;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[Log] " + Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + Text(message));
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    /// <summary>No asset database: each asset is missing art, so a blank placeholder named after the path.</summary>
    public static class Resources
    {
        const float ClipLength = 2f;

        /// <summary>
        /// Always makes an AudioClip placeholder, whatever the path names; Unity returns the asset
        /// stored at that path, of its own type, or null when there is none.
        /// </summary>
        public static Object Load(string path)
        {
            return Placeholder(typeof(AudioClip), path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Placeholder(typeof(T), path);
        }

        static Object Placeholder(Type type, string path)
        {
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = path;
            AudioClip clip = o as AudioClip;
            // Every placeholder clip reports the same fixed length of ClipLength seconds, unlike a
            // real clip, whose length comes from its audio.
            if (clip != null)
                clip.clipLength = ClipLength;
            return o;
        }
    }
}

// Stand-in for Unity's platform services: UnityEngine.Debug (prints, raises
// Application.logMessageReceived), Application, PlayerPrefs (a file under persistentDataPath), Input
// and Screen (state the host sets), SystemInfo, and the attributes and enums the game uses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
    [AttributeUsage(AttributeTargets.Class, Inherited = false)] public sealed class DisallowMultipleComponent : Attribute { }

    // AddComponent adds the required components first when the object lacks them.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
        }
    }

    // Every call prints one line to the console ("[Error] ...") and raises
    // Application.logMessageReceived(message, stackTrace, type). Safe from any thread: handlers are
    // called one at a time, on the thread that logged.
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }

        public static void LogException(Exception exception)
        {
            if (exception == null) { Write(LogType.Exception, "NullReferenceException", null); return; }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }


        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null) stackTrace = new StackTrace(2, false).ToString();
            lock (s_Lock)
            {
                Console.Out.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
                Console.Out.Flush();
                Application.Raise(text, stackTrace, type);
            }
        }
    }

    public static class Application
    {
        static string s_DataPath, s_PersistentDataPath;
        static bool? s_IsMobile;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Raise(string text, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h != null) h(text, stackTrace, type);
        }

        // The game's read-only content folder (StreamingAssets sits in it). Set by the host; by
        // default ./Assets under the current directory.
        public static string dataPath
        {
            get { return s_DataPath ?? Slash(Path.Combine(Directory.GetCurrentDirectory(), "Assets")); }
            set { s_DataPath = value == null ? null : Slash(value); }
        }

        // The writable folder (PlayerPrefs live in it). Set by the host; by default a folder under
        // the system temp directory.
        public static string persistentDataPath
        {
            get { return s_PersistentDataPath ?? Slash(Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent")); }
            set { s_PersistentDataPath = value == null ? null : Slash(value); }
        }

        static string Slash(string p) { return p.Replace('\\', '/').TrimEnd('/'); }

        /// <summary>
        /// Settable here and WindowsEditor by default; in Unity this property is read-only and
        /// reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;

        // True for Android and iPhone unless the host sets it.
        public static bool isMobilePlatform
        {
            get { return s_IsMobile ?? (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer); }
            set { s_IsMobile = value; }
        }

        /// <summary>
        /// A fixed default that only the host changes; Unity's property is read-only and reflects
        /// the device's current network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string productName { get; set; } = "xinshuihu";
        public static string bundleIdentifier { get; set; } = "com.orange.shdgr";

        // No browser: each URL is kept here (in order) and logged.
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }


        internal static void Reset()
        {
            OpenedURLs.Clear();
            logMessageReceived = null;
            platform = RuntimePlatform.WindowsEditor;
            s_IsMobile = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }

    // Kept in memory and written through to <persistentDataPath>/PlayerPrefs.txt on every change
    // (one "key<TAB>type<TAB>value" line each, value escaped); read again when the folder changes.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static string FilePath { get { return Application.persistentDataPath + "/PlayerPrefs.txt"; } }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (s_Values != null && s_File == file) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[0]), val = Unescape(parts[2]);
                        if (parts[1] == "i") s_Values[key] = int.Parse(val, CultureInfo.InvariantCulture);
                        else s_Values[key] = val;
                    }
                }
                return s_Values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the whole file on each set, while Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string type = kv.Value is int ? "i" : "s";
                string val = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(val)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, sb.ToString(), new UTF8Encoding(false));
        }

        internal static void Reset() { s_Values = null; s_File = null; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    // State set by the host. A press or release set between frames shows as GetKeyDown/GetKeyUp
    // (GetMouseButtonDown/Up) during the next frame only; held state lasts until released.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        // Host: press (true) or release (false) a key.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == s_Held.Contains(key)) return;
            if (down) { s_Held.Add(key); s_Down.Add(key); }
            else { s_Held.Remove(key); s_Up.Add(key); }
        }

        // Host: press or release a mouse button (0 left, 1 right, 2 middle).
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }


        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
        }
    }

    // Size set by the host (default 720 x 1280, the game's design size). SetResolution takes effect
    // at the start of the next frame, as in Unity.
    public static class Screen
    {
        static int s_PendingW = -1, s_PendingH;

        /// <summary>
        /// Width and height are plain settable properties here; in Unity they are read-only and
        /// change only through SetResolution or the window itself.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The fullscreen argument is ignored and only the size is queued, whereas Unity also
        /// applies the fullscreen flag.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            s_PendingW = w; s_PendingH = h;
        }

        internal static void ApplyPending()
        {
            if (s_PendingW < 0) return;
            width = s_PendingW; height = s_PendingH;
            s_PendingW = -1;
        }

        internal static void Reset()
        {
            s_PendingW = -1;
            width = 720; height = 1280;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
        /// <summary>
        /// The same value on every run and settable by the host, unlike Unity, where this property
        /// is read-only and tied to the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "00000000-0000-0000-0000-000000000000";

        internal static void Reset()
        {
            deviceModel = "PC";
            deviceUniqueIdentifier = "00000000-0000-0000-0000-000000000000";
        }
    }
}

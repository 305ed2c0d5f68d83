// Stand-in for Unity's Application, Debug, Screen, Input, SystemInfo and PlayerPrefs (kept as a real file in the data folder).
// Settings come from environment variables: STANDIN_DATA (data folder), STANDIN_STREAMING (StreamingAssets folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum ApplicationInstallMode { Store }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        static string Env(string name, string fallback) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        /// <summary>A folder or file of the checkout this runs from, looked for upwards from the program's folder.</summary>
        internal static string FindUp(string rel)
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, rel);
                if (Directory.Exists(p) || File.Exists(p)) return p;
            }
            return Path.GetFullPath(rel);
        }
        static readonly string DefaultStreamingAssets = FindUp("src/StreamingAssets");
        public static string streamingAssetsPath { get { return Env("STANDIN_STREAMING", DefaultStreamingAssets); } }
        public static string persistentDataPath
        {
            get { string p = Path.GetFullPath(Env("STANDIN_DATA", Path.Combine(Path.GetTempPath(), "bounce-data"))); Directory.CreateDirectory(p); return p; }
        }
        public static string version { get { return Env("STANDIN_VERSION", "1.0.0"); } }
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static string productName { get { return ProjectSettings.Current.productName; } }
        public static string identifier { get { return ProjectSettings.Current.identifier; } }
        public static string installerName { get { return "standin"; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Store; } }
        /// <summary>
        /// Always Android, whatever the host, where Unity reports the platform the player is
        /// actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static SystemLanguage systemLanguage
        {
            get { SystemLanguage l; return Enum.TryParse(Env("STANDIN_LANGUAGE", "English"), out l) ? l : SystemLanguage.English; }
        }
        /// <summary>
        /// Fixed as reachable over a local network, where Unity reflects the device's current
        /// network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }
        public static void OpenURL(string url) { OpenedUrls.Add(url); Console.WriteLine("[OpenURL] " + url); }
        /// <summary>
        /// Only sets the flag and prints, so the process keeps running, unlike Unity's Quit in a
        /// built player, which closes the application.
        /// </summary>
        public static void Quit() { QuitRequested = true; Console.WriteLine("[Quit]"); }
    }

    /// <summary>The game's project settings (src/ProjectSettings.json), read once at start: the product name and id, and
    /// the layer collision matrix (a layer's mask, in hex, of the layers it meets). Without the file every layer meets every layer.</summary>
    class ProjectSettings
    {
        public string productName = "", identifier = "";
        public Dictionary<int, string> layerCollisionMatrix = new Dictionary<int, string>();
        Dictionary<int, uint> _masks;
        internal static readonly ProjectSettings Current = Load(Application.FindUp("src/ProjectSettings.json"));

        static ProjectSettings Load(string file)
        {
            ProjectSettings s = File.Exists(file) ? JsonConvert.DeserializeObject<ProjectSettings>(File.ReadAllText(file)) : new ProjectSettings();
            s._masks = s.layerCollisionMatrix.ToDictionary(p => p.Key, p => Convert.ToUInt32(p.Value, 16));
            return s;
        }

        /// <summary>Two layers meet unless either one's mask leaves the other out.</summary>
        internal bool Meets(int x, int y) { return Has(x, y) && Has(y, x); }
        bool Has(int x, int y) { uint m; return !_masks.TryGetValue(x, out m) || (m >> y & 1) != 0; }
    }

    public interface ILogger { bool logEnabled { get; set; } }
    class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        /// <summary>The player turns this off to keep the screen readable; errors still print.</summary>
        public static bool Verbose = Environment.GetEnvironmentVariable("STANDIN_LOG") == "1";
        public static readonly ILogger unityLogger = new Logger();
        static void Write(string kind, object m, LogType t)
        {
            string s = m == null ? "Null" : m.ToString();
            if (!unityLogger.logEnabled) return;
            // Log and LogWarning reach the console only when Verbose is set, while Unity writes
            // every level to its log.
            if (Verbose || t == LogType.Error || t == LogType.Exception) Console.Error.WriteLine("[" + kind + "] " + s);
        }
        public static void Log(object m) { Write("Log", m, LogType.Log); }
        public static void LogWarning(object m) { Write("Warning", m, LogType.Warning); }
        public static void LogError(object m) { Write("Error", m, LogType.Error); }
        public static void LogException(Exception e) { Write("Exception", e, LogType.Exception); }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fixed fields of 720 by 1280, where Unity's Screen.width and Screen.height are
        /// read-only properties of the real display.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
        public static float dpi { get { return 320; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn Phone"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28 (stand-in)"; } }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>Input as the player console sets it: the finger is the mouse's button 0; Escape is the back key.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _held = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static bool _mouse, _mouseDown;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int b) { return b == 0 && _mouse; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && _mouseDown; }
        public static bool GetKeyDown(KeyCode k) { return _down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return _up.Contains(k); }

        // Set by the player console; edge flags last one frame.
        public static void SetPointer(Vector2 p, bool pressed)
        {
            mousePosition = new Vector3(p.x, p.y, 0);
            if (pressed && !_mouse) _mouseDown = true;
            _mouse = pressed;
        }
        public static void PressKey(KeyCode k) { _down.Add(k); _held.Add(k); }
        public static void ReleaseKey(KeyCode k) { if (_held.Remove(k)) _up.Add(k); }
        public static void EndFrame() { _down.Clear(); _up.Clear(); _mouseDown = false; }
    }

    /// <summary>PlayerPrefs kept as a JSON file in the data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _data;
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Data
        {
            get
            {
                if (_data == null)
                    _data = File.Exists(File_) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(File_)) : new Dictionary<string, object>();
                return _data;
            }
        }
        /// <summary>Forgets the in-memory copy so the next read comes from the file (a new start of the app).</summary>
        public static void Reload() { _data = null; }
        /// <summary>
        /// A value stored as another type is converted with Convert.ChangeType, whereas Unity's
        /// PlayerPrefs returns the default when the stored type differs from the one asked for.
        /// </summary>
        static T Get<T>(string k, T d) { object v; return Data.TryGetValue(k, out v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : d; }
        /// <summary>
        /// Every change rewrites the whole file at once, where Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string k, object v) { Data[k] = v; Save(); }
        public static int GetInt(string k, int d = 0) { return Get(k, d); }
        public static float GetFloat(string k, float d = 0) { return Get(k, d); }
        public static string GetString(string k, string d = "") { return Get(k, d); }
        public static void SetInt(string k, int v) { Set(k, v); }
        public static void SetFloat(string k, float v) { Set(k, v); }
        public static void SetString(string k, string v) { Set(k, v); }
        public static bool HasKey(string k) { return Data.ContainsKey(k); }
        public static void DeleteKey(string k) { if (Data.Remove(k)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() { File.WriteAllText(File_, JsonConvert.SerializeObject(Data)); }
    }
}

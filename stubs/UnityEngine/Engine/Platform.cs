// Stand-in for the Unity engine (not served by any registry): Application, Screen, Input, Handheld, TouchScreenKeyboard, SystemInfo, PlayerPrefs, AndroidJavaObject/Class (a plug-in stand-in of the Java class's name answers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        static string s_PersistentDataPath;
        /// <summary>Host setting. Default: env UNITY_PERSISTENT_DATA_PATH, else a folder under the temp directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    s_PersistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "UnityPersistentData") : env;
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            // Unity's persistentDataPath is read-only. This stub lets the host set it. Setting it
            // drops PlayerPrefs' cached values, so they are read again from the file under the new
            // folder.
            set { s_PersistentDataPath = value; PlayerPrefs.Reload(); }
        }
        /// <summary>Host setting (default WindowsPlayer).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
        public static bool isPlaying { get; internal set; } = true;
        public static bool isFocused { get; internal set; } = true;
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static string productName { get; set; } = "Poker";
        public static string companyName { get; set; } = "";
        public static string identifier { get; set; } = "";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>Host setting (default: reachable by local network).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>Every URL asked to open, in order, each also printed (nothing is opened).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Unity opens the URL in the system's browser or handler. This stub opens nothing and only
        /// records and prints it.
        /// </summary>
        public static void OpenURL(string url) { lock (OpenedUrls) OpenedUrls.Add(url); Console.WriteLine("open " + url); }
        public static void Quit() { PlayerLoop.Quit(); }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (PlayerLoop.IsMainThread) logMessageReceived?.Invoke(condition, stackTrace, type);
            else PlayerLoop.Post(() => logMessageReceived?.Invoke(condition, stackTrace, type));
        }
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Screen
    {
        /// <summary>Host settings: the size of the (virtual) screen.</summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        /// <summary>
        /// The refresh rate is fixed at 60 here, whereas Unity reports the display's own rate.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
    }
    public struct Resolution { public int width, height, refreshRate; }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>No device: nothing is touched, and a key is down only when the host presses it.</summary>
    public static class Input
    {
        /// <summary>
        /// Unlike Unity, which reads the real mouse, keyboard and touch devices, this stub reports
        /// no pointer, touch, axis or button input. The only input is a key the host passes to
        /// PressKey, which GetKeyDown alone reports: pressed while frameCount is 10, it reads as
        /// down through frame 11, and GetKey and GetKeyUp never see it.
        /// </summary>
        static KeyCode s_Pressed;
        static int s_PressedFrame = -1;
        /// <summary>Host: the key goes down now, between frames, and reads as down until the next frame ends.</summary>
        public static void PressKey(KeyCode key) { s_Pressed = key; s_PressedFrame = Time.frameCount + 1; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static string inputString { get { return ""; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool touchSupported { get { return Application.isMobilePlatform; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool mousePresent { get { return !Application.isMobilePlatform; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return key == s_Pressed && Time.frameCount <= s_PressedFrame; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string name) { return false; }
        public static bool GetButtonDown(string name) { return false; }
        public static bool GetButtonUp(string name) { return false; }
        public static float GetAxis(string name) { return 0; }
        public static float GetAxisRaw(string name) { return 0; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Handheld
    {
        public static int VibrateCount { get; private set; }
        /// <summary>
        /// Unity vibrates the device where it can; this stub only counts the calls.
        /// </summary>
        public static void Vibrate() { VibrateCount++; }
    }

    public sealed class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }
        TouchScreenKeyboard(string text, TouchScreenKeyboardType type) { this.text = text; this.type = type; active = true; }
        public static bool isSupported { get { return Application.isMobilePlatform; } }
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }
        public static Rect area { get { return new Rect(); } }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get { return status == Status.Done; } }
        public bool wasCanceled { get { return status == Status.Canceled; } }
        public Status status { get; internal set; }
        public TouchScreenKeyboardType type { get; private set; }
        public int characterLimit { get; set; }
        public RangeInt selection { get; set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            // Unlike Unity, which shows the on-screen keyboard and applies these options, this
            // stub shows nothing and keeps only the text, type and character limit. Its status
            // starts as Visible and nothing in this class moves it on.
            return new TouchScreenKeyboard(text, keyboardType) { characterLimit = characterLimit };
        }
    }
    public struct RangeInt { public int start, length; public RangeInt(int start, int length) { this.start = start; this.length = length; } public int end { get { return start + length; } } }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName.GetHashCode().ToString("x8") + "-stand-in";
        public static string deviceModel { get; set; } = "PC";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static DeviceType deviceType { get { return Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop; } }
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
        /// <summary>
        /// Fixed at 8192 here; Unity reports the device's actual memory in megabytes.
        /// </summary>
        public static int systemMemorySize { get { return 8192; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static bool supportsVibration { get { return Application.isMobilePlatform; } }
    }

    /// <summary>Kept in the file "PlayerPrefs.txt" under Application.persistentDataPath (one "key\ttype\tvalue" a line).</summary>
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        internal static void Reload() { lock (s_Lock) s_Values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length < 3) continue;
                        var v = Unescape(p[2]); var key = Unescape(p[0]);
                        if (p[1] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) s_Values[key] = i;
                        else if (p[1] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) s_Values[key] = f;
                        else if (p[1] == "s") s_Values[key] = v;
                    }
                return s_Values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                var c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Each set rewrites the whole file at once. Unity instead keeps changes in memory until
        /// Save or quit and stores them in a per-platform place, such as the registry on Windows.
        /// </summary>
        static void Set(string key, object v) { lock (s_Lock) { Values[key] = v; Save(); } }
        static T Get<T>(string key, T def) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v is T t ? t : def; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (Values.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Save(); } }
        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null) return;
                var lines = s_Values.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
                    Escape(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
                File.WriteAllLines(FilePath, lines);
            }
        }
    }

    /// <summary>
    /// A Java class or object: a plug-in's stand-in where a loaded or referenced assembly has a type of the class's name
    /// (the package as its namespace, e.g. com.plugin.wechat.WeChatPlugin), whose public members answer; else nothing answers.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly Type m_Type;
        readonly object m_Object;
        /// <summary>
        /// The constructor's arguments are ignored and no instance is made; Unity would pass them
        /// to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; m_Type = JavaType(className); }
        AndroidJavaObject(object instance) { m_Object = instance; m_Type = instance.GetType(); ClassName = m_Type.FullName; }
        public string ClassName { get; private set; }
        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(Invoke(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(Invoke(methodName, true, args)); }
        /// <summary>
        /// Unlike Unity, which reads and writes the Java field, Get returns the default and Set and
        /// SetStatic do nothing.
        /// </summary>
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return Answer<T>(m_Type?.GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)?.GetValue(null)); }
        public void SetStatic<T>(string fieldName, T val) { }

        static Type JavaType(string className)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            return loaded.Concat(loaded.SelectMany(a => a.GetReferencedAssemblies()).Select(n => { try { return System.Reflection.Assembly.Load(n); } catch (Exception) { return null; } }))
                .Select(a => a?.GetType(className)).FirstOrDefault(t => t != null);
        }
        object Invoke(string methodName, bool isStatic, object[] args)
        {
            return m_Type?.GetMethod(methodName, System.Reflection.BindingFlags.Public | (isStatic ? System.Reflection.BindingFlags.Static : System.Reflection.BindingFlags.Instance))?.Invoke(m_Object, args);
        }
        static T Answer<T>(object value) { return value == null ? default(T) : typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)value; }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
    public class AndroidJavaProxy { public readonly AndroidJavaClass javaInterface; public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); } }
}

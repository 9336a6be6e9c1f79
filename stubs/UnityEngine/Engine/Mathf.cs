// Stand-in for the Unity engine (not served by any registry): Mathf, Random, Debug, Time, JsonUtility.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Epsilon = float.Epsilon;
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
        public static float Abs(float v) { return Math.Abs(v); }
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        /// <summary>
        /// Unlike Unity, which returns 0 for an empty array, this overload and the three like it
        /// below read v[0] first, so an empty array throws IndexOutOfRangeException.
        /// </summary>
        public static float Max(params float[] v) { float m = v[0]; foreach (var x in v) if (x > m) m = x; return m; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static int Max(params int[] v) { int m = v[0]; foreach (var x in v) if (x > m) m = x; return m; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Min(params float[] v) { float m = v[0]; foreach (var x in v) if (x < m) m = x; return m; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Min(params int[] v) { int m = v[0]; foreach (var x in v) if (x < m) m = x; return m; }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Exp(float p) { return (float)Math.Exp(p); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }
        public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
        public static float MoveTowards(float cur, float target, float maxDelta) { return Math.Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta; }
        public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0, length); }
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
        public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f); }
        public static bool IsPowerOfTwo(int v) { return v > 0 && (v & (v - 1)) == 0; }
        public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        /// <summary>
        /// The numbers come from System.Random, so a given seed yields a different sequence than
        /// the same seed in Unity.
        /// </summary>
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }
        /// <summary>Integers: max exclusive; floats: max inclusive.</summary>
        public static int Range(int min, int max) { lock (s_Rng) return max <= min ? min : s_Rng.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so the result never equals max here, though Unity's float
        /// Range can return max. Likewise value below never reaches 1.
        /// </summary>
        public static float Range(float min, float max) { lock (s_Rng) return min + (float)s_Rng.NextDouble() * (max - min); }
        public static float value { get { lock (s_Rng) return (float)s_Rng.NextDouble(); } }
        public static Vector2 insideUnitCircle { get { var a = Range(0, 2 * Mathf.PI); var r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
    }

    /// <summary>Writes to the console (errors to standard error) and raises Application.logMessageReceived.</summary>
    public static class Debug
    {
        /// <summary>Host setting: whether messages are written to the console (they are always raised).</summary>
        public static bool WriteToConsole = true;
        /// <summary>
        /// This is always true here, while Unity reports whether the player is a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static ILogger unityLogger { get; } = new Logger();

        static void Write(LogType type, object message, Exception ex = null)
        {
            var text = message == null ? "Null" : message.ToString();
            var stack = ex?.StackTrace ?? "";
            if (WriteToConsole)
            {
                var w = type == LogType.Log ? Console.Out : Console.Error;
                lock (w) w.WriteLine(type == LogType.Log ? text : type + ": " + text + (ex != null ? "\n" + stack : ""));
            }
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored in every overload that takes one. Unity uses it to link
        /// the message to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Both overloads are empty, so nothing is drawn. Unity draws the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        /// <summary>
        /// Empty here. Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }
    public interface ILogger { bool logEnabled { get; set; } void Log(object message); void LogError(string tag, object message); }
    sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(object message) { if (logEnabled) Debug.Log(message); }
        public void LogError(string tag, object message) { if (logEnabled) Debug.LogError(tag + ": " + message); }
    }

    /// <summary>Kept by the player loop (see PlayerLoop).</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - PlayerLoop.s_LevelLoadTime; } }
        public static float realtimeSinceStartup { get { return PlayerLoop.RealTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// This returns time as it stands. Unity's fixedTime advances only in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// This is the raw deltaTime with no smoothing across frames, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
    }

    /// <summary>Writes public and [SerializeField] fields, as the engine does (no properties, no dictionaries).</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder(); WriteObject(sb, obj, prettyPrint, 0); return sb.ToString();
        }
        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{'); bool first = true;
            if (depth > 10) { sb.Append('}'); return; }
            foreach (var f in Lifecycle.SerializedFields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                if (!Writable(f.FieldType)) continue;
                if (!first) sb.Append(','); first = false;
                if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                sb.Append('"').Append(f.Name).Append(pretty ? "\": " : "\":");
                WriteValue(sb, v, f.FieldType, pretty, depth + 1);
            }
            if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
            sb.Append('}');
        }
        // As the engine: values, strings, objects, arrays and lists, and [Serializable] classes; no dictionaries, delegates or interfaces.
        static bool Writable(Type t)
        {
            if (t.IsArray) return Writable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Writable(t.GetGenericArguments()[0]);
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>));
        }
        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (v is string s) { Str(sb, s); return; }
            if (v is bool b) { sb.Append(b ? "true" : "false"); return; }
            if (v is Enum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (v is float fl) { sb.Append(fl.ToString("R", CultureInfo.InvariantCulture)); return; }
            if (v is double d) { sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return; }
            if (v != null && v.GetType().IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (v is Object uo) { sb.Append("{\"instanceID\":").Append(Object.Alive(uo) ? uo.GetInstanceID() : 0).Append('}'); return; }
            if (v is IList list)
            {
                sb.Append('['); for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); WriteValue(sb, list[i], list[i]?.GetType(), pretty, depth); }
                sb.Append(']'); return;
            }
            if (v == null) { if (t == typeof(string)) sb.Append("\"\""); else if (t != null && (t.IsArray || typeof(IList).IsAssignableFrom(t))) sb.Append("[]"); else if (t != null && t.GetConstructor(Type.EmptyTypes) != null) WriteObject(sb, Activator.CreateInstance(t), pretty, depth); else sb.Append("{}"); return; }
            WriteObject(sb, v, pretty, depth);
        }
        static void Str(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            sb.Append('"');
        }
    }
}

// Stand-in for Unity's Debug, Application, PlayerPrefs, JsonUtility, Resources, Random, Input, Screen, Cursor, GUI, Gizmos, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Stand-in only: every line logged, for the start and the tests to read.</summary>
        public static readonly List<string> Lines = new List<string>();
        static void Write(LogType type, string text)
        {
            var line = (type == LogType.Log ? "" : type + ": ") + text;
            Lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
        /// <summary>
        /// The context object is dropped; Unity uses it to highlight that object in the Editor when
        /// the message is clicked.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.ToString()); }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message?.ToString()); }
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }


    public static class Application
    {
        static string persistent;
        public static bool isPlaying = true, isEditor = false, runInBackground, isFocused = true;
        public static string version = "1.0", productName = "Game", companyName = "";
        /// <summary>
        /// The application's base directory, while Unity gives the game's data folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>A folder under the temp path unless set (the start and tests may point it elsewhere).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null) persistent = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vikings-player");
                System.IO.Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }
        public static bool QuitRequested;
        public static event Action quitting;
        public static void Quit() { Quit(0); }
        /// <summary>
        /// Only records the request, logs it and sends OnApplicationQuit and quitting; the process
        /// keeps running, unlike a Unity player, which exits.
        /// </summary>
        public static void Quit(int exitCode)
        {
            QuitRequested = true;
            Debug.Log("[Application] Quit(" + exitCode + ")");
            Host.Broadcast("OnApplicationQuit");
            quitting?.Invoke();
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept only in memory for the life of the process, whereas Unity stores PlayerPrefs on
        /// disk between runs.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
    }

    /// <summary>Unity's JSON: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { OnlyUnityFields } },
        };
        static void OnlyUnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (var f in Serialized.Fields(info.Type))
            {
                var field = f;
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = o => field.GetValue(o);
                p.Set = (o, v) => field.SetValue(o, v);
                info.Properties.Add(p);
            }
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type) { return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, options); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var read = FromJson(json, objectToOverwrite.GetType());
            if (read == null) return;
            using (var doc = JsonDocument.Parse(json))
                foreach (var f in Serialized.Fields(objectToOverwrite.GetType()))
                    if (doc.RootElement.TryGetProperty(f.Name, out _)) f.SetValue(objectToOverwrite, f.GetValue(read));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Stand-in only: puts an asset where Resources.Load finds it.</summary>
        public static void Add(string path, Object asset) { assets[path] = asset; }
        public static Object Load(string path) { return assets.TryGetValue(path, out var a) ? a : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type) { var a = Load(path); return type.IsInstanceOfType(a) ? a : null; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serialized.FillDefaults(so);
            var m = Host.FindMethod(type, "Awake");
            m?.Invoke(so, null);
            (Host.FindMethod(type, "OnEnable"))?.Invoke(so, null);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1, so every run gives the same numbers until InitState is called, while
        /// Unity seeds differently each run.
        /// </summary>
        static System.Random rng = new System.Random(1);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int seed { set { InitState(value); } }
        public static float value { get { return (float)rng.NextDouble(); } }
        /// <summary>
        /// NextDouble never returns 1, so max itself is never produced, although Unity's float
        /// Range can return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static Color ColorHSV() { return ColorHSV(0, 1, 0, 1, 0, 1); }
        public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0, 1, 0, 1); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0, 1); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin = 1, float alphaMax = 1)
        {
            var c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
            c.a = Range(alphaMin, alphaMax);
            return c;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Mouse0 = 323, Mouse1, Mouse2 }

    /// <summary>Keyboard and mouse state that the start or a test sets; reads compute from it.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) { return Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Pressed.Contains(key); }
        /// <summary>
        /// An axis that was never set reads 0, where Unity throws an ArgumentException for an axis
        /// not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return Axes.TryGetValue(axisName, out var v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return Mathf.Sign(GetAxis(axisName)) * (GetAxis(axisName) != 0 ? 1 : 0); }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; normal = new GUIStyleState { textColor = other.normal.textColor }; }
    }
    public class GUISkin { public GUIStyle label = new GUIStyle(), box = new GUIStyle(), button = new GUIStyle(); }

    /// <summary>Immediate-mode GUI: the labels drawn in the last OnGUI pass are kept for the start and tests.</summary>
    public static class GUI
    {
        public static readonly List<string> Labels = new List<string>();
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
        /// <summary>
        /// Draws nothing; only the text is recorded in Labels, and the position and style are
        /// ignored.
        /// </summary>
        public static void Label(Rect position, string text) { Labels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Labels.Add(text); }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Both draw nothing here, unlike Unity, which shows them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

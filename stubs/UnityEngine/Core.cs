// Stand-in for Unity's Time, Debug, Application, Screen, QualitySettings, PlayerPrefs, JsonUtility, TextEditor and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static readonly List<string> logged = new List<string>();
        static void Write(string s) { logged.Add(s); Console.WriteLine(s); }
        public static void Log(object message) { Write(message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write("Exception: " + exception); }
    }

    public enum SystemLanguage { English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application
    {
        public static readonly List<string> openedURLs = new List<string>();
        internal static readonly string defaultDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayTheBall");
        public static string persistentDataPath { get; private set; } = defaultDataPath;
        /// <summary>
        /// Always English here, whereas Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static event Action quitting;
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        internal static void RaiseQuitting() { quitting?.Invoke(); }
        internal static void Reset(string path) { quitting = null; persistentDataPath = path; openedURLs.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here; Unity gives the real screen or window size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Ignores the index, whereas Unity switches to that quality level.
        /// </summary>
        public static void SetQualityLevel(int index) { }
    }

    // Kept as one JSON dictionary in <persistentDataPath>/PlayerPrefs.json.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _data;
        static Dictionary<string, object> Data { get { if (_data == null) Load(); return _data; } }
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            _data = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
            _data = _data ?? new Dictionary<string, object>();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
        }
        public static void SetInt(string key, int value) { Data[key] = (long)value; }
        public static void SetString(string key, string value) { Data[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
    }

    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                return Host.SerializedFields(t).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        internal static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly(), NullValueHandling = NullValueHandling.Ignore };

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
        }
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            var o = JsonConvert.DeserializeObject<T>(json, settings);
            if (o != null) Host.FillDefaults(o, 0);
            return o;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        public string text = "";
        public void OnFocus() { }
        public void SelectAll() { }
        public void Copy() { GUIUtility.systemCopyBuffer = text; }
        public void Paste() { text = GUIUtility.systemCopyBuffer; }
    }

    public class AndroidJavaObject
    {
        /// <summary>
        /// No Java runs here: Call does nothing, and Call&lt;T&gt; and GetStatic&lt;T&gt; give
        /// default values, or a new empty AndroidJavaObject for that type, whereas Unity invokes
        /// the named Java member.
        /// </summary>
        public void Call(string methodName) { }
        public T Call<T>(string methodName) { return Default<T>(); }
        public T GetStatic<T>(string fieldName) { return Default<T>(); }
        static T Default<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Ignores the class name, whereas Unity looks up that Java class.
        /// </summary>
        public AndroidJavaClass(string className) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}

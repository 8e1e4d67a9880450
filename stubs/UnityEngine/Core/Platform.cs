// Stand-in for the Unity engine: Application, Screen, Debug and PlayerPrefs (a JSON file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug log line.</summary>
        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }
        /// <summary>
        /// These are fixed values here, unlike Unity, where identifier, productName and version
        /// come from the project's player settings.
        /// </summary>
        public static string identifier { get { return "com.boxing.game"; } }
        public static string productName { get { return "Boxing"; } }
        public static string version { get { return "1.0"; } }
        /// <summary>
        /// This is always LinuxPlayer here, whatever the machine, unlike Unity, which reports the
        /// platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }

        /// <summary>
        /// This only logs the link, unlike Unity, which opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, unlike Unity, which reports the current window or
        /// display size; setting orientation only stores the value.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is dropped in these overloads, unlike Unity, where it ties the
        /// message to that object in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        static void Write(LogType type, object message) { Write(type, message == null ? "Null" : message.ToString(), ""); }

        static void Write(LogType type, string text, string stackTrace)
        {
            Console.Error.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : ""));
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedPath;

        static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>Loaded on first use and again whenever the persistent data path changes.</summary>
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedPath == FilePath) return values;
                loadedPath = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(loadedPath))
                    foreach (var property in JObject.Parse(File.ReadAllText(loadedPath)).Properties())
                        values[property.Name] = property.Value.Type == JTokenType.Integer ? (object)property.Value.Value<int>()
                            : property.Value.Type == JTokenType.Float ? property.Value.Value<float>() : (object)property.Value.Value<string>();
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var value) && value is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var value) && value is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var value) && value is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            var all = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
            File.WriteAllText(loadedPath, JsonConvert.SerializeObject(all, Formatting.Indented));
        }

        /// <summary>Forgets unsaved values (EngineHost.Reset); the file is read again on next use.</summary>
        internal static void Forget() { values = null; }
    }
}

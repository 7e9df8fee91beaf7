// Stand-in for the engine's runtime services: Time, Input, Debug, Application, PlayerPrefs (one
// file in Application.persistentDataPath, which the GAME_DATA_PATH environment variable sets),
// Screen, SceneManager and AsyncOperation, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        // The host presses a key; it reads as down during the next frame only.
        public static void Press(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e, LogType.Exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // Listeners get an empty stack trace, or for an exception the message text again,
            // unlike Unity, which passes the stack trace of the call.
            Application.RaiseLog(text, type == LogType.Exception ? text : "", type);
        }
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);

        /// <summary>
        /// Only a LANG value starting with ru gives Russian, and any other value or none gives
        /// English, unlike Unity, which reports the device language from its whole list.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                path = string.IsNullOrEmpty(path) ? Path.GetFullPath("save") : path;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { Console.WriteLine("Application.Quit"); Host.quitRequested = true; }
        // The device would open the address; here it is printed.
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Data
        {
            get
            {
                var file = FilePath;
                if (store == null || loadedFrom != file)
                {
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                    loadedFrom = file;
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each set, and DeleteAll, writes the whole file at once, unlike Unity, which keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data.strings.Remove(key); Data.ints[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Data.ints.Remove(key); Data.strings[key] = value; Save(); }
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteAll() { Data.ints.Clear(); Data.strings.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public class AsyncOperation
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
        // Every object of the type, inactive ones and prefabs included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => typeof(T) == typeof(GameObject)
            ? Host.objects.Cast<T>().ToArray() : Host.objects.SelectMany(g => g.components.OfType<T>()).ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is swapped at the end of the frame.
        public static void LoadScene(string sceneName) { Console.WriteLine("LoadScene: " + sceneName); Host.pendingScene = sceneName; }
        // Progress climbs over a few frames; isDone turns true once the new scene stands.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Console.WriteLine("LoadSceneAsync: " + sceneName);
            return Host.pendingLoad = new AsyncOperation { sceneName = sceneName };
        }
    }
}

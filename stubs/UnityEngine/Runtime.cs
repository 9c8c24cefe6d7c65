// Stand-in for Unity's runtime services (Time, Input, Cursor, Debug, Application, PlayerPrefs) and the
// inspector attributes: only the members this game calls, plus the hooks the host (example/) feeds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    // One frame is 0.02 s.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode { Escape, LeftShift }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        // Host hooks: an axis holds its value; a key is down for the next frame only.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressKey(KeyCode key) => keys.Add(key);
        internal static void EndFrame() => keys.Clear();
        internal static void Reset() { axes.Clear(); keys.Clear(); mousePosition = Vector3.zero; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        // Printed to standard output and passed to Application.logMessageReceived.
        internal static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        // The working folder unless the host sets it.
        public static string dataPath { get; set; } = Directory.GetCurrentDirectory();
        // Set by Quit: the host ends the run after the current command.
        public static bool QuitRequested { get; private set; }
        public static void Quit() => QuitRequested = true;
        internal static void RaiseLog(string text, string stackTrace, LogType type) => logMessageReceived?.Invoke(text, stackTrace, type);
        internal static void Reset() { logMessageReceived = null; QuitRequested = false; }
    }

    // Kept as "key=value" lines in <dataPath>/PlayerPrefs.txt; Save writes the file.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs = new Dictionary<string, string>();
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.dataPath, "PlayerPrefs.txt");
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Where(l => l.Contains('=')).ToDictionary(l => l[..l.IndexOf('=')], l => l[(l.IndexOf('=') + 1)..])
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "=" + p.Value));
    }
}

// Stand-in for the Unity engine (not Unity): clock, input, logging, screen, application paths, layers and
// JsonUtility (handed on to System.Text.Json) as the project's scripts call them.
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
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { None, L, LeftControl, F1, F2, F3 }

    public static class Input
    {
        static HashSet<string> held = new HashSet<string>();

        internal static string normalize(string key) { return key.Replace(" ", "").ToLowerInvariant(); }
        internal static void beginFrame(HashSet<string> pressed) { held = new HashSet<string>(pressed); }

        public static bool GetKey(string name) { return held.Contains(normalize(name)); }
        public static bool GetKey(KeyCode key) { return GetKey(key.ToString()); }

        // Keys are held for one frame, so a held key went down in this frame.
        public static bool GetKeyDown(string name) { return GetKey(name); }
        public static bool GetKeyDown(KeyCode key) { return GetKey(key); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>What Debug.DrawLine drew in the current frame: start, end and colour.</summary>
        public static readonly List<Tuple<Vector3, Vector3, Color>> linesDrawn = new List<Tuple<Vector3, Vector3, Color>>();

        public static void Log(object message) { Application.log(message, LogType.Log); }
        public static void LogError(object message) { Application.log(message, LogType.Error); }
        public static void LogException(Exception e) { Application.log(e, LogType.Exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { linesDrawn.Add(Tuple.Create(start, end, color)); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        static string data = Path.Combine(Path.GetTempPath(), "unity-data");

        /// <summary>Set by the host; the persistent and streaming-assets folders lie below it.</summary>
        public static string dataPath { get { return data; } set { data = Path.GetFullPath(value); } }
        public static string persistentDataPath { get { return Directory.CreateDirectory(Path.Combine(data, "Persistent")).FullName; } }
        public static string streamingAssetsPath { get { return Path.Combine(data, "StreamingAssets"); } }

        internal static void log(object message, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(message == null ? "Null" : message.ToString(), "", type);
        }
    }

    public static class LayerMask
    {
        /// <summary>The project's layer names by index, as its tag manager settings hold them.</summary>
        public static readonly string[] names = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }.Concat(new string[26]).ToArray();

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
    }

    public enum ShadowQuality { Disable, HardOnly, All }

    public static class QualitySettings
    {
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        /// <summary>
        /// System.Text.Json writes public properties and dictionaries and skips private
        /// [SerializeField] fields; Unity's JsonUtility writes only public and [SerializeField]
        /// fields and does not serialize dictionaries.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }
}

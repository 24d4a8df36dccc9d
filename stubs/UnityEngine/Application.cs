// Stand-in for Unity's Application, Time, Screen, SystemInfo, Debug, PlayerPrefs, Input, LayerMask and Network (the engine
// is not available here): a device with a 1280x720 screen, fed by the player's commands, that keeps its prefs in a file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsPlayer, Android }
    public enum SystemLanguage { English }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ConnectionTesterStatus { Error, Undetermined, PublicIPIsConnectable, PublicIPPortBlocked, PublicIPNoServerStarted, LimitedNATPunchthroughPortRestricted, LimitedNATPunchthroughSymmetric, NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone }
    public enum KeyCode { Space = 32, Alpha0 = 48, Alpha7 = 55, Alpha8, Alpha9, B = 98, E = 101, J = 106, Q = 113, R, W = 119, Pause = 19, Escape = 27, LeftControl = 306, LeftAlt = 308 }

    public class Application
    {
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string persistentDataPath { get { return EngineHost.Options.DataPath; } }
        public static string dataPath { get { return EngineHost.Options.ResourcesPath == null ? EngineHost.Options.DataPath : Path.GetDirectoryName(Path.GetFullPath(EngineHost.Options.ResourcesPath).TrimEnd('/')); } }
        // The stand-in is no genuine build: the game's own check stays in force.
        public static bool genuine { get { return false; } }
        public static bool genuineCheckAvailable { get { return true; } }
        /// <summary>
        /// Stored only: every frame still advances game time by EngineHost.FrameTime, whatever
        /// value is set here.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; } = "";

        public static NetworkReachability internetReachability
        {
            get { return EngineHost.NetworkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>
        /// No file is written, where Unity saves a PNG screenshot under the given name.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }
        /// <summary>
        /// Only logged; Unity hands the URL to the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        // The player ends after the frame.
        public static void Quit() { EngineHost.QuitRequested = true; }

        // Build index n is the n-th scene file of the scenes folder by name; without one the scene is empty and named n.
        public static void LoadLevel(int index)
        {
            string[] names = EngineHost.SceneNames();
            // Unity logs an error and loads nothing for an index outside the build settings; here
            // such an index still loads a scene named by the number.
            string name = index >= 0 && index < names.Length ? names[index] : index.ToString();
            EngineHost.EndOfFrame(() => EngineHost.LoadScene(name, index));
        }

        // The scene comes on the next frame, before Start and Update.
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var operation = new AsyncOperation();
            EngineHost.NextFrame(() =>
            {
                EngineHost.LoadScene(levelName, Array.IndexOf(EngineHost.SceneNames(), levelName));
                operation.Finish();
            });
            return operation;
        }
    }

    // Game time: 1/30 s a frame, scaled by timeScale; realtimeSinceStartup counts frames unscaled, never the wall clock.
    public class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Unity smooths deltaTime over recent frames; here every frame has the same length, so
        /// this is simply deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = EngineHost.FrameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += EngineHost.FrameTime;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        /// <summary>
        /// The fullscreen argument is ignored, and width and height change at once, whereas Unity
        /// applies the new resolution only when the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>
    /// Fixed made-up values, except operatingSystem and processorCount, which report the host
    /// running the player rather than a device.
    /// </summary>
    public class SystemInfo
    {
        public static string deviceModel { get { return "Jets Player"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string graphicsDeviceName { get { return "Stand-in"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "Stand-in 1.0"; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 2048; } }
    }

    // Printed to the player's output with its level.
    public class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context is dropped; in Unity it selects the object in the editor when the console
        /// message is clicked.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        private static void Write(string level, object message)
        {
            lock (EngineHost.Output)
                EngineHost.Output.WriteLine("[" + level + "] " + message);
        }
    }

    // Kept in PlayerPrefs.json in persistentDataPath: read when the player starts, written on Save() and at quit.
    public class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal static void Reset() { values.Clear(); }

        private static string File { get { return EngineHost.Options.DataPath == null ? null : Path.Combine(EngineHost.Options.DataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            values.Clear();
            if (File == null || !System.IO.File.Exists(File))
                return;
            foreach (JProperty p in JObject.Parse(System.IO.File.ReadAllText(File)).Properties())
                values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
        }

        public static void Save()
        {
            if (File == null)
                return;
            var o = new JObject();
            foreach (KeyValuePair<string, object> v in values)
                o[v.Key] = JToken.FromObject(v.Value);
            Directory.CreateDirectory(EngineHost.Options.DataPath);
            System.IO.File.WriteAllText(File, o.ToString());
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int i ? i : 0; }
        public static float GetFloat(string key) { object v; return values.TryGetValue(key, out v) && v is float f ? f : 0f; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
    }

    // Keys go by Unity's key names ("space", "escape", "a", "7", "left ctrl", "mouse 0"); the player presses and releases them
    // between frames, and a frame sees what changed since the last one.
    public class Input
    {
        private static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        private static readonly List<KeyValuePair<string, bool>> pending = new List<KeyValuePair<string, bool>>();

        public static Vector3 acceleration { get; internal set; }
        public static Vector3 mousePosition { get; internal set; }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pending.Clear();
            acceleration = mousePosition = default(Vector3);
        }

        internal static void Press(string key, bool pressed) { pending.Add(new KeyValuePair<string, bool>(key, pressed)); }

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyValuePair<string, bool> p in pending)
            {
                if (p.Value && held.Add(p.Key))
                    down.Add(p.Key);
                else if (!p.Value && held.Remove(p.Key))
                    up.Add(p.Key);
            }
            pending.Clear();
        }

        internal static string Name(KeyCode key)
        {
            string name = key.ToString();
            if (name.StartsWith("Alpha"))
                return name.Substring(5);
            return key == KeyCode.LeftControl ? "left ctrl" : key == KeyCode.LeftAlt ? "left alt" : name.ToLowerInvariant();
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(Name(key)); }
        /// <summary>
        /// An unknown name is simply never down here; Unity throws an ArgumentException for a key
        /// name it does not know.
        /// </summary>
        public static bool GetKeyDown(string name) { return down.Contains(name); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(Name(key)); }
        public static bool GetKeyUp(string name) { return up.Contains(name); }
        public static bool GetMouseButton(int button) { return held.Contains("mouse " + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("mouse " + button); }

        // "Fire1" is the left mouse button (the finger); other axes rest.
        public static float GetAxisRaw(string axisName) { return axisName == "Fire1" && GetMouseButton(0) ? 1f : 0f; }
    }

    // The layer table of the names the game uses, beside Unity's built-in ones; Pickups is 17, where WorldSpawnController puts them.
    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Environment_Props", "Environment_Chunks", "ControllerTrigger", null, null, "LoadingScene", null, null, null, "Pickups" };
        private int mask;

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] ?? "" : ""; }
        public static implicit operator int(LayerMask mask) { return mask.mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }
    }

    // Unity's connection tester, following the player's `network on|off`.
    public class Network
    {
        /// <summary>
        /// Answers at once; Unity's tester returns Undetermined until its test completes, so
        /// callers poll it.
        /// </summary>
        public static ConnectionTesterStatus TestConnection(bool forceTest)
        {
            return EngineHost.NetworkOn ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.Error;
        }

        public static ConnectionTesterStatus TestConnectionNAT()
        {
            return EngineHost.NetworkOn ? ConnectionTesterStatus.NATpunchthroughFullCone : ConnectionTesterStatus.Error;
        }
    }

    // No packet leaves: the ping answers at once while the network is on, and fails (time -1) while it is off.
    public class Ping
    {
        public Ping(string address) { time = EngineHost.NetworkOn ? 1 : -1; }
        public bool isDone { get { return true; } }
        public int time { get; private set; }
    }
}

// Imported by the game, which uses nothing of it.
namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions { }
}

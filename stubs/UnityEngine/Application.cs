// Stand-in for UnityEngine: Application, RuntimePlatform, PlayerPrefs, Screen, Display, SystemInfo, QualitySettings,
// GUIUtility, GUI, LayerMask; UnityEngine.SceneManagement (one scene); UnityEngine.Profiling.
// persistentDataPath = $PERSISTENT_DATA_PATH, else ~/.config/unity3d/Game (created when asked for).
// PlayerPrefs live in <persistentDataPath>/PlayerPrefs.json, written by Save() and on quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // On every platform the fallback is this one folder under the home directory,
                // whereas Unity's player picks a per-platform location that includes both company
                // and product names, such as ~/.config/unity3d/CompanyName/ProductName on Linux.
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Path.Combine(AppContext.BaseDirectory.TrimEnd('/', '\\'), "Game_Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "unity3d", productName);
        public static string version => "1.0.0";
        public static string unityVersion => "stand-in";
        public static string productName => "Game";
        public static string companyName => "DefaultCompany";
        public static string identifier => "com.DefaultCompany.Game";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isBatchMode => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        // Nothing is opened: the address is only logged.
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        // Asks the Player to end after this frame (EngineLoop.QuitRequested; the Player then calls EngineLoop.Quit).
        public static void Quit() => EngineLoop.RequestQuit();
        /// <summary>
        /// The exit code is ignored here, unlike Unity, which ends the process with it.
        /// </summary>
        public static void Quit(int exitCode) => EngineLoop.RequestQuit();

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            Raise(logMessageReceivedThreaded, condition, stackTrace, type);
            // Both events fire on whatever thread logged, whereas Unity raises logMessageReceived
            // only on the main thread.
            Raise(logMessageReceived, condition, stackTrace, type);
        }

        static void Raise(LogCallback callback, string condition, string stackTrace, LogType type)
        {
            if (callback == null) return;
            foreach (LogCallback h in callback.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("Exception in a log callback: " + e); }
            }
        }

        internal static void RaiseQuitting()
        {
            var q = quitting;
            if (q == null) return;
            foreach (Action h in q.GetInvocationList())
            {
                try { h(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RaiseFocusChanged(bool focused) => focusChanged?.Invoke(focused);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values != null && s_Path == path) return s_Values;
                s_Path = path;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(path))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(path));
                        foreach (var p in doc.RootElement.EnumerateObject())
                        {
                            var v = p.Value.GetProperty("value");
                            s_Values[p.Name] = p.Value.GetProperty("type").GetString() switch
                            {
                                "int" => v.GetInt32(),
                                "float" => v.GetSingle(),
                                _ => (object)v.GetString()
                            };
                        }
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var values = Values;
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in values)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("type", "int"); w.WriteNumber("value", i); break;
                        case float f: w.WriteString("type", "float"); w.WriteNumber("value", f); break;
                        default: w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            try { File.WriteAllBytes(s_Path, stream.ToArray()); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + s_Path + ": " + e.Message); }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    // The window is 1920 x 1080 until SetResolution; the monitor (currentResolution) stays 1920 x 1080.
    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static bool fullScreen { get; set; }
        /// <summary>
        /// Always 96 here, whereas Unity reports the screen's actual density, or 0 when it is not
        /// known.
        /// </summary>
        public static float dpi => 96f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The size changes at once here, whereas in Unity the switch happens only when the
            // current frame ends, so width and height keep their old values until then.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public sealed class Display
    {
        /// <summary>
        /// There is always exactly one display, sized like the window, whereas Unity lists every
        /// connected monitor; Activate, which does nothing here, turns a secondary one on in Unity.
        /// </summary>
        public static Display[] displays { get; } = { new Display() };
        public static Display main => displays[0];
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
        public void Activate() { }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Memory is fixed at 8192 MB and graphics memory at 0 whatever the machine, whereas Unity
        /// reports the device's actual amounts.
        /// </summary>
        public static int systemMemorySize => 8192;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class GUIUtility
    {
        // The clipboard: a string in memory.
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing, whereas in Unity this draws a text label during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }

    // Layers: Unity's built-in names; a project layer name (e.g. "Player") gets a free number on first use.
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI"
        };

        int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = s_Names.IndexOf(layerName);
                if (i >= 0) return i;
                // Unity returns -1 for any name the project does not define, but here a new name
                // takes the next index (e.g. "Player" after the six built-ins becomes 6), and -1
                // comes only once 32 names exist.
                if (s_Names.Count >= 32) return -1;
                s_Names.Add(layerName);
                return s_Names.Count - 1;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (s_Names) return layer >= 0 && layer < s_Names.Count ? s_Names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The Player builds one scene; it is always the active one.
    public struct Scene
    {
        public string name => "Main";
        public int buildIndex => 0;
        public bool isLoaded => true;
        public bool IsValid() => true;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
        public static int sceneCount => 1;
    }
}

namespace UnityEngine.Profiling
{
    // Memory figures come from the .NET runtime.
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
    }
}

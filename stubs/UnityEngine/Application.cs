// Stand-in for UnityEngine.Application, Screen, SystemInfo, QualitySettings and the profilers
// (the Unity engine is not rebuilt here). Paths come from settings (environment variables or the
// host's calls), the device values are this machine's or a phone-sized screen.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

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
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Spanish = 34,
        Italian = 21,
        Unknown = 42
    }

    public static class Application
    {
        static string s_PersistentDataPath;
        static string s_DataPath;
        static string s_StreamingAssetsPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        internal static void RaiseLogMessage(string message, string stackTrace, LogType type)
        {
            // Both events fire here on the caller's thread, one after the other, whereas Unity
            // raises logMessageReceived only on the main thread.
            logMessageReceived?.Invoke(message, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(message, stackTrace, type);
        }

        /// <summary>Where the game writes its files: UNITY_PERSISTENT_DATA_PATH, or what the host set.</summary>
        public static string persistentDataPath
        {
            // Unity fixes this path by platform; here it comes from UNITY_PERSISTENT_DATA_PATH or
            // a folder under the system temp path. The value is read once and then kept, and the
            // folder is created on every read, so callers can write to it at once.
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                        ?? Path.Combine(Path.GetTempPath(), "AllalorPersistentData");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        /// <summary>Stand-in setting: points persistentDataPath at a folder (tests use a fresh one each).</summary>
        public static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = path;
            PlayerPrefs.Reload();
        }

        public static string dataPath
        {
            get { return s_DataPath ?? (s_DataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Directory.GetCurrentDirectory()); }
        }

        public static string streamingAssetsPath
        {
            get { return s_StreamingAssetsPath ?? Path.Combine(dataPath, "StreamingAssets"); }
        }

        /// <summary>Stand-in setting for dataPath and streamingAssetsPath.</summary>
        public static void SetDataPath(string dataPathValue, string streamingAssets = null)
        {
            s_DataPath = dataPathValue;
            s_StreamingAssetsPath = streamingAssets;
        }

        public static string temporaryCachePath { get { return Path.GetTempPath(); } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Always true here, even where Unity would report edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static string unityVersion { get { return "2017.4.40f1"; } }
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.allalor.game";
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get; set; } = "Allalor";
        public static string companyName { get; set; } = "Allalor";
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            EngineLoop.SendApplicationQuit();
            quitting?.Invoke();
            IsQuitRequested = true;
        }

        /// <summary>Set once Quit was called (no process is ended here).</summary>
        public static bool IsQuitRequested { get; internal set; }

        /// <summary>URLs are recorded, not opened.</summary>
        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        public static string LastOpenedUrl { get; private set; }

        // used by DeepLinkManager: the URL (deep link) the application was opened with; a host may set it.
        public static string absoluteURL { get; set; } = string.Empty;

        // A 1x1 transparent PNG: there is no rendered frame to capture.
        static readonly byte[] s_BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGBgAAAABQABpfZFQAAAAABJRU5ErkJggg==");

        /// <summary>Writes a blank placeholder PNG at the path (relative to persistentDataPath, as on a device).</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // superSize is ignored here, while Unity scales the captured image by it.
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir)) { Directory.CreateDirectory(dir); }
            File.WriteAllBytes(path, s_BlankPng);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 440f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// Always the whole screen here, whereas Unity insets it on devices with notches or rounded
        /// corners.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum GraphicsDeviceType
    {
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Vulkan = 21,
        Null = 4
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Stand-in renderer (no GPU)"; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        /// <summary>
        /// The machine name rather than Unity's per-device identifier, so every run on one machine
        /// shares it.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static bool supportsVibration { get { return false; } }
    }

    public static class QualitySettings
    {
        static int s_Level = 3;

        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // applyExpensiveChanges is ignored here; the level is only stored, clamped to the
            // indices of names.
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
    }

    public static class Profiler
    {
        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
        /// <summary>
        /// Unity reports memory it has reserved; here it is the whole process working set, capped
        /// at uint.MaxValue.
        /// </summary>
        public static uint GetTotalReservedMemory() { return (uint)Math.Min(uint.MaxValue, Process.GetCurrentProcess().WorkingSet64); }
        public static uint GetMonoUsedSize() { return GetTotalAllocatedMemory(); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() { return System.GC.GetTotalMemory(false); }
        public static long GetTotalReservedMemoryLong() { return System.Diagnostics.Process.GetCurrentProcess().WorkingSet64; }
        public static long GetMonoUsedSizeLong() { return System.GC.GetTotalMemory(false); }
    }
}

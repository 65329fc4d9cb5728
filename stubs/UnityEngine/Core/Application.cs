// Stand-in for UnityEngine.Application, SystemInfo, Screen and their enums: a Linux desktop player.
using System;
using System.IO;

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
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public enum OperatingSystemFamily
    {
        Other = 0,
        MacOSX = 1,
        Windows = 2,
        Linux = 3
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class Application
    {
        private static string _persistentDataPath;

        public static event Action<string> deepLinkActivated;
        public static event Action<bool> focusChanged;
        public static event Action quitting;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer here, whatever the host; Unity reports the platform the player
            // actually runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version { get; internal set; } = "1.0.0";
        public static string productName { get; internal set; } = "Reading";
        public static string identifier { get; internal set; } = "com.app.reading";
        public static string installerName { get; internal set; } = "";
        public static string absoluteURL { get; internal set; } = "";

        public static string unityVersion
        {
            get { return "2021.3.0f1"; }
        }

        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath
        {
            get { return EngineLoop.AssetsRoot; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineLoop.AssetsRoot, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get
            {
                // Taken from an environment variable, else a folder under the system temp path,
                // and created on first read; Unity gives a per-user folder named after company and
                // product.
                if (_persistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("CYDAVIK_DATA");
                    _persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "cydavik-data") : env;
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
            internal set { _persistentDataPath = value; }
        }

        public static void OpenURL(string url)
        {
            // Only writes the URL to standard output, where Unity hands it to the system to open.
            Console.Out.WriteLine("[Application] OpenURL " + url);
        }

        public static void Quit()
        {
            // Only sets EngineLoop.QuitRequested, where Unity's Quit ends the player.
            EngineLoop.QuitRequested = true;
        }

        internal static void RaiseDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }

        internal static void RaiseFocusChanged(bool focused)
        {
            focusChanged?.Invoke(focused);
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            // The same fixed string on every machine, unlike Unity's per-device identifier.
            get { return "linux-device-0001"; }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static OperatingSystemFamily operatingSystemFamily
        {
            get { return OperatingSystemFamily.Linux; }
        }

        public static int systemMemorySize
        {
            // Derived from the memory the .NET garbage collector reports as available, in MiB;
            // Unity reports the system's RAM.
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static string processorType
        {
            get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        public static int width { get; internal set; } = 2048;
        public static int height { get; internal set; } = 1536;
        public static float dpi { get; internal set; } = 264f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }

    public struct Hash128
    {
        private readonly uint _u0;
        private readonly uint _u1;
        private readonly uint _u2;
        private readonly uint _u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            _u0 = u32_0;
            _u1 = u32_1;
            _u2 = u32_2;
            _u3 = u32_3;
        }

        public override string ToString()
        {
            return _u0.ToString("x8") + _u1.ToString("x8") + _u2.ToString("x8") + _u3.ToString("x8");
        }
    }
}

// Stand-in for Unity's Application, Time, Debug and SystemInfo: a desktop player's answers; Quit ends PlayerLoop.Run.
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static string version => "1.0.0";
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn", "Game");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + (LastOpenedURL = url));
        public static void Quit() => PlayerLoop.QuitRequested = true;
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;
    }

    public static class Time
    {
        internal static double time0;
        internal static float delta = 1f / 60f;
        internal static int frames;
        internal static void ResetClock()
        {
            frames = 0;
            time0 = 0;
        }

        public static float time => (float)time0;
        public static float deltaTime => delta;
        public static float unscaledDeltaTime => delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => frames;
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        static void Write(string kind, object message) => Console.WriteLine(kind + (message?.ToString() ?? "Null"));

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogError(object message, Object context) => Write("[Error] ", message);
        public static void LogException(Exception exception) => Write("[Exception] ", exception);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
    }

    public static class SystemInfo
    {
        // Stable per install: a hash of the machine and user names and the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var sha = SHA1.Create();
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName + "/" + Application.persistentDataPath));
                return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
            }
        }
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription;
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}

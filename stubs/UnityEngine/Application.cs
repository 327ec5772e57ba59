// Stand-in for the Unity engine (UnityEngine): Application, Screen, Resolution, SystemInfo, RuntimePlatform.
// Headless: a 1920x1080 screen, a desktop platform, data kept under $GAME_DATA_PATH or the user's local data.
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
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string s_PersistentDataPath;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The folder the game's data is shipped in: "Data" in the run's data folder (persistentDataPath), made on
        // first use with a copy of the Resources shipped beside the program, so that what the game writes there
        // stays with the run and never lands beside the program or in the source tree.
        public static string dataPath
        {
            get
            {
                string path = Path.Combine(persistentDataPath, "Data");
                if (!Directory.Exists(path))
                {
                    string shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
                    foreach (string file in Directory.Exists(shipped) ? Directory.GetFiles(shipped, "*", SearchOption.AllDirectories) : new string[0])
                    {
                        string copy = Path.Combine(path, "Resources", Path.GetRelativePath(shipped, file));
                        Directory.CreateDirectory(Path.GetDirectoryName(copy));
                        File.Copy(file, copy);
                    }
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        // $GAME_DATA_PATH if set, else a folder under the user's local application data; made if missing.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        if (string.IsNullOrEmpty(local))
                        {
                            local = Path.GetTempPath();
                        }
                        path = Path.Combine(local, companyName, productName);
                    }
                    Directory.CreateDirectory(path);
                    s_PersistentDataPath = path;
                }
                return s_PersistentDataPath;
            }
        }

        public static string companyName
        {
            get { return "DefaultCompany"; }
        }

        public static string productName
        {
            get { return "Game"; }
        }

        public static bool isQuitting { get; private set; }

        // As the player does: OnApplicationQuit to everyone, then the program ends.
        public static void Quit()
        {
            isQuitting = true;
            Engine.SendToEveryone("OnApplicationQuit");
            Environment.Exit(0);
        }

        // No browser headless: the address is written to the log.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        internal static void ResetPaths()
        {
            s_PersistentDataPath = null;
            isQuitting = false;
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

    public static class Screen
    {
        static int s_Width = 1920;
        static int s_Height = 1080;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen { get; set; }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; }
        }

        // The sizes a 1920x1080 desktop display offers, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 800, height = 600, refreshRate = 60 },
                    new Resolution { width = 1024, height = 768, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1280, height = 1024, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        static string s_DeviceId;

        // A lasting id for this machine: made once and kept in the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    string file = Path.Combine(Application.persistentDataPath, "device-id");
                    if (File.Exists(file))
                    {
                        s_DeviceId = File.ReadAllText(file).Trim();
                    }
                    else
                    {
                        s_DeviceId = Guid.NewGuid().ToString("N");
                        File.WriteAllText(file, s_DeviceId);
                    }
                }
                return s_DeviceId;
            }
        }

        // in megabytes
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}

// Plain stand-in for Unity's platform services: application paths, screen, device info, caching, input, PlayerPrefs and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    // Settable so that the Player and tests can set them.
    public static class Application
    {
        static string streaming;

        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
        public static string dataPath { get; set; } = FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory);
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string streamingAssetsPath
        {
            get { return streaming ?? dataPath + "/StreamingAssets"; }
            set { streaming = value; }
        }

        // The nearest folder named Assets, walking up from dir.
        static string FindAssets(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                {
                    return Path.Combine(d.FullName, "Assets");
                }
            }
            return null;
        }
    }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Fixed at 1280 by 720 until set, not read from a display as in Unity.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // Read from this machine; settable for tests.
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = ReadLine("/sys/devices/virtual/dmi/id/product_name") ?? "pc";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string graphicsDeviceName { get; set; } = "none";
        public static int processorCount { get; set; } = Environment.ProcessorCount;
        public static int systemMemorySize { get; set; } = MemoryMB();
        /// <summary>
        /// Without /etc/machine-id a new random value is made on each run, unlike Unity's
        /// identifier, which stays the same on a device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = ReadLine("/etc/machine-id") ?? Guid.NewGuid().ToString("N");

        static string ReadLine(string file)
        {
            try
            {
                string text = File.ReadAllText(file).Trim();
                return text.Length > 0 ? text : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // MemTotal of /proc/meminfo, in MB; 0 when unknown.
        static int MemoryMB()
        {
            string line = File.Exists("/proc/meminfo") ? File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemTotal:")) : null;
            return line == null ? 0 : (int)(long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024);
        }
    }

    // No asset-bundle cache in the stand-in.
    public static class Caching
    {
        public static long maximumAvailableDiskSpace { get; set; }

        public static bool CleanCache()
        {
            return true;
        }
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; }
    }

    // key=value lines in playerprefs.txt under persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(loadedFrom))
                    {
                        foreach (string line in File.ReadAllLines(loadedFrom))
                        {
                            int i = line.IndexOf('=');
                            if (i > 0)
                            {
                                values[line.Substring(0, i)] = line.Substring(i + 1);
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        /// <summary>
        /// Each set rewrites the whole file at once, where Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // A stored value that is not an integer makes int.Parse throw, where Unity gives
            // defaultValue for a key saved as another type.
            return Values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }

        internal static void Forget()
        {
            values = null;
        }
    }

    // file:// is read at once; http:// is downloaded on a background task.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;

        public WWW(string url)
        {
            if (url.StartsWith("file://"))
            {
                try
                {
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await http.GetAsync(url))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            bytes = await response.Content.ReadAsByteArrayAsync();
                        }
                        else
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public float progress
        {
            // Only 0 or 1, never a fraction part way through a download as Unity reports.
            get { return done ? 1 : 0; }
        }

        public void Dispose()
        {
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Application, Screen, SystemInfo, PlayerPrefs and the attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        LinuxPlayer = 13,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public class Application
    {
        internal static bool QuitFlag;
        private static readonly List<string> OpenedUrls = new List<string>();

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>Set by the host.</summary>
        public static string persistentDataPath { get; set; } = AppContext.BaseDirectory;

        /// <summary>Set by the host.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>Set by the host.</summary>
        public static string version { get; set; } = "1.0.0";

        /// <summary>Set by the host.</summary>
        public static string productName { get; set; } = "Valvatro";

        /// <summary>Set by the host.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The urls the program asked to open, for the host.</summary>
        public static IReadOnlyList<string> openedUrls
        {
            get { return OpenedUrls.ToArray(); }
        }

        public static void Quit()
        {
            QuitFlag = true;
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        internal static void Reset()
        {
            QuitFlag = false;
            OpenedUrls.Clear();
            persistentDataPath = AppContext.BaseDirectory;
            platform = RuntimePlatform.Android;
            version = "1.0.0";
            productName = "Valvatro";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            runInBackground = false;
            targetFrameRate = -1;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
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

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public sealed class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static bool autorotateToPortrait { get; set; } = true;

        public static bool autorotateToPortraitUpsideDown { get; set; } = true;

        public static bool autorotateToLandscapeLeft { get; set; } = true;

        public static bool autorotateToLandscapeRight { get; set; } = true;

        private static int _width = 1920;
        private static int _height = 1080;
        private static float _dpi = 160f;
        private static int _refreshRate = 60;
        private static FullScreenMode _mode = FullScreenMode.FullScreenWindow;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        public static float dpi
        {
            get { return _dpi; }
        }

        public static bool fullScreen
        {
            get { return _mode != FullScreenMode.Windowed; }
            set { _mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = _width, height = _height, refreshRate = _refreshRate }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            _width = width;
            _height = height;
            if (preferredRefreshRate > 0)
            {
                _refreshRate = preferredRefreshRate;
            }
            fullScreen = fullscreen;
        }

        /// <summary>For the host: the screen the program runs on.</summary>
        public static void SetHostScreen(int width, int height, float dpi)
        {
            _width = width;
            _height = height;
            _dpi = dpi;
        }

        internal static void Reset()
        {
            _width = 1920;
            _height = 1080;
            _dpi = 160f;
            _refreshRate = 60;
            _mode = FullScreenMode.FullScreenWindow;
            orientation = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = true;
            autorotateToPortraitUpsideDown = true;
            autorotateToLandscapeLeft = true;
            autorotateToLandscapeRight = true;
        }
    }

    public sealed class SystemInfo
    {
        /// <summary>Set by the host.</summary>
        public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000000";

        /// <summary>Set by the host.</summary>
        public static string deviceModel { get; set; } = "Stand-in device";

        /// <summary>Set by the host.</summary>
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();

        internal static void Reset()
        {
            deviceUniqueIdentifier = "00000000000000000000000000000000";
            deviceModel = "Stand-in device";
            operatingSystem = Environment.OSVersion.ToString();
        }
    }

    public class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}

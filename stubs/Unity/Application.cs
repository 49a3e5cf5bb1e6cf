// Stand-in for the Unity engine (UnityEngine): Application, Screen, SystemInfo and SerializeField.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only two values exist here, whereas Unity also has ReachableViaCarrierDataNetwork, with
    /// value 1.
    /// </summary>
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }

    public class Application
    {
        internal static bool QuitFlag;

        /// <summary>
        /// Always false here, whereas Unity reports true when the code runs inside the Editor.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>Set by the host.</summary>
        public static string persistentDataPath { get; set; } = AppContext.BaseDirectory;

        /// <summary>Set by the host.</summary>
        public static string version { get; set; } = "1.0.0";

        /// <summary>Set by the host.</summary>
        public static string productName { get; set; } = "Valvatro";

        /// <summary>Set by the host.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only sets a flag the host reads. Unity's Quit closes the player and sends
        /// OnApplicationQuit first, and here no message is sent.
        /// </summary>
        public static void Quit()
        {
            QuitFlag = true;
        }

        internal static void Reset()
        {
            QuitFlag = false;
            persistentDataPath = AppContext.BaseDirectory;
            version = "1.0.0";
            productName = "Valvatro";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    /// <summary>
    /// Only FullScreenWindow and Windowed exist here, whereas Unity also has ExclusiveFullScreen
    /// (0) and MaximizedWindow (2).
    /// </summary>
    public enum FullScreenMode
    {
        FullScreenWindow = 1,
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

    /// <summary>
    /// Only two values exist here, whereas Unity also has Portrait, PortraitUpsideDown and
    /// LandscapeRight.
    /// </summary>
    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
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

        /// <summary>
        /// Holds 160 unless the host sets it, whereas Unity reports the device's value, or 0 when
        /// that is unknown.
        /// </summary>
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

        internal static void Reset()
        {
            deviceUniqueIdentifier = "00000000000000000000000000000000";
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute
    {
    }
}

/*
 * Works out the physical size and pixel density of the screen and rescales sizes designed for a
 * 1920x1080 reference to the real screen. In the editor, the first entry of a fixed list of device
 * profiles is used unless CurrentDevice is assigned. On a device, the current screen is measured
 * once from ScreenDpi and cached. Density is the pixel diagonal divided by the diagonal in inches.
 */
using UnityEngine;

namespace Assets.Scripts.Helpers.ScreenHelpers
{
    /****
     *  Classe pour calculer la résolution par rapport à la taille de l'écran et récupérer les dimensions en inch :
     *  
     *  https://docs.unity3d.com/ScriptReference/Resolution-dpi.html
     *          
     * ****/
    public class PhysicalDeviceType
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Diagonal in inches; GetDpiFromResolutionAndScreenDiag divides by it, so 0 gives an
        /// infinite result.
        /// </summary>
        public float Diagonal { get; set; }
    }

    public static class ScreenHelper
    {
        /// <summary>
        /// Pixels per inch of the real screen; 0 by default.
        /// </summary>
        public static float ScreenDpi = 0f;

        public static PhysicalDeviceType[] DeviceTypes { get; private set; }

        /// <summary>
        /// Sizes passed to AjustWidthHeightToCurrentScreenSize are taken as measured on this
        /// reference screen.
        /// </summary>
        public static int ReferenceWidth = 1920;
        public static int ReferenceHeight = 1080;

        private static PhysicalDeviceType _currentDevice = null;

        static ScreenHelper()
        {
            if (ApplicationHelper.IsRunningInEditor)
            {
                // Entry 0 is the default CurrentDevice in the editor.
                DeviceTypes = new PhysicalDeviceType[] {
                    new PhysicalDeviceType { Name = "Player 4K", Diagonal =9.1787f, Width = 1280, Height = 720 },
                    new PhysicalDeviceType { Name = "Player 4K HDR", Diagonal =9.1787f, Width = 1920, Height = 1080 },
                    new PhysicalDeviceType { Name = "5k", Diagonal = 27f, Width = 5120, Height =  2880 },
                    new PhysicalDeviceType { Name = "HD", Diagonal = 15f, Width = 1366, Height =  768 },
                    new PhysicalDeviceType { Name = "iPhone X", Diagonal = 5.8f, Width = 2436, Height =  1125 },
                    new PhysicalDeviceType { Name = "iPhone 6+", Diagonal = 5.5f, Width = 2208, Height =  1242 },
                    new PhysicalDeviceType { Name = "iPhone 6 et 7", Diagonal = 4.7f, Width = 1334, Height =  750 },
                    new PhysicalDeviceType { Name = "iPhone 5", Diagonal = 4f, Width = 1136, Height =  640 },
                    new PhysicalDeviceType { Name = "iPad 9.7", Diagonal =9.7f, Width = 2048, Height =  1536 },
                    new PhysicalDeviceType { Name = "iPad 12.9", Diagonal =12.9f, Width = 2732, Height =  2048 },
                    new PhysicalDeviceType { Name = "LG6", Diagonal = 5.7f, Width = 2880, Height =  1440 },
                    new PhysicalDeviceType { Name = "Galaxy S7 S6", Diagonal =5.1f, Width = 2560, Height =  1440 },
                    new PhysicalDeviceType { Name = "Galaxy S5", Diagonal =5.1f, Width = 1920, Height =  1080 },
                    new PhysicalDeviceType { Name = "Xperia 25", Diagonal =4.6f, Width = 1280, Height =  720 },
                    new PhysicalDeviceType { Name = "Archos", Diagonal =4f, Width = 800, Height =  480 }
                };
            }
        }

        /// <summary>
        /// DeviceTypes is only filled in the editor; on a device the real screen is measured at
        /// the first read, so ScreenDpi must be set before. At 0 the division gives infinities,
        /// and the diagonal becomes infinite.
        /// </summary>
        public static PhysicalDeviceType CurrentDevice
        {
            get
            {
                if (_currentDevice == null && DeviceTypes == null)
                {
                    // For example, a 1920x1080 screen at 432 dpi measures about 4.44 by 2.5
                    // inches, giving a diagonal of about 5.1.
                    Vector2 dims = GetCurrentScreenDimensionsInInches();
                    float diag = GetCurrentScreenDiagonalFromDimensionInInches(dims.x, dims.y);
                    _currentDevice = new PhysicalDeviceType { Name = "", Diagonal = diag, Width = Screen.width, Height = Screen.height };
                }
                // Reached only when DeviceTypes is set, so the first profile is used; assigning
                // null through the setter clears the cache, and the next read picks again.
                if (_currentDevice == null)
                {
                    _currentDevice = DeviceTypes[0];
                }
                return _currentDevice;
            }
            set
            {
                _currentDevice = value;
            }
        }

        private static Vector2 GetCurrentScreenDimensionsInInches()
        {
            return new Vector2( Screen.width / ScreenDpi, Screen.height / ScreenDpi);
        }

        private static float GetCurrentScreenDiagonalFromDimensionInInches(float width, float height)
        {
            return Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
        }

        public static float GetDpiFromResolutionAndScreenDiag()
        {
            Vector2 dims = new Vector2( CurrentDevice.Width, CurrentDevice.Height);
            // Pixel diagonal over inch diagonal. For example, the first editor profile, 1280x720
            // at 9.1787 inches, has a pixel diagonal of about 1468.6, giving about 160 dpi.
            return dims.magnitude / CurrentDevice.Diagonal;
        }

        public static Vector2 AjustWidthHeightToCurrentScreenSize(int width, int height)
        {
            // Scales each axis separately, in float so nothing is truncated; on a 1280x720 screen,
            // 400x200 becomes about 266.7x133.3.
            return new Vector2((float)Screen.width * width / ReferenceWidth , (float)Screen.height * height / ReferenceHeight );
        }

    }
}

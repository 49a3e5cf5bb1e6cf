using UnityEngine;

namespace Assets.Scripts.Helpers.DeviceHelpers
{
    public class DeviceHelper
    {
        private static readonly DeviceHelper _instance = new DeviceHelper();

        public static DeviceHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Lets the screen turn with the device between the two landscape orientations only.
        /// </summary>
        public void SetScreenAutoRotate()
        {
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }
}

/*
 * Thin wrapper that forwards each call to a static Java method of the same name and returns its
 * answer unchanged, with no conversion or checking on the C# side.
 */
using UnityEngine;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// The Android system of the player, reached through the plug-in's Java class.
    /// </summary>
    public class AndroidBridge
    {
        private const string AndroidClassName = "com.brimemex.valvatro.pluginandroid.AndroidBridge";

        /// <summary>
        /// A new AndroidJavaClass is built on every access, so each call gets its own Java class
        /// handle and none is kept between calls.
        /// </summary>
        private static AndroidJavaClass AndroidSystem
        {
            get { return new AndroidJavaClass(AndroidClassName); }
        }

        public string GetBookmarkValues(string videoMountPath)
        {
            return AndroidSystem.CallStatic<string>("GetBookmarkValues", videoMountPath);
        }

        public string GetCurrentAndroidDeviceUserEmail()
        {
            return AndroidSystem.CallStatic<string>("GetCurrentAndroidDeviceUserEmail");
        }

        public bool GetStartUpOnBoot()
        {
            return AndroidSystem.CallStatic<bool>("GetStartUpOnBoot");
        }

        public void GotoUrlWithDefaultAndroidApp(string url)
        {
            AndroidSystem.CallStatic("GotoUrlWithDefaultAndroidApp", url);
        }

        public void SetStartUpOnBoot(bool value)
        {
            AndroidSystem.CallStatic("SetStartUpOnBoot", value);
        }
    }
}

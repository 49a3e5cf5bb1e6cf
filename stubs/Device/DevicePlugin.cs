// Stand-in for the player device: the firmware plug-in and the Android system that the program reaches
// through AndroidJavaClass. It holds the player's state in memory. Each area adds its calls in a
// partial file of its own (DevicePlugin.<Area>.cs).
using UnityEngine;

namespace Device
{
    public partial class DevicePlugin
    {
        public const string BridgeClassName = "com.brimemex.valvatro.pluginandroid.Bridge";
        public const string AndroidClassName = "com.brimemex.valvatro.pluginandroid.AndroidBridge";

        public string ModelName = "VP-4K";
        public string DisplayName = "Living room player";
        public string RemoteModel = null;
        public bool WorksWithToken = true;
        public bool AmLogic = false;
        public bool Player4K = true;
        public bool HDR = true;
        public bool DolbyVision = false;
        public bool BlurayMenu = true;
        public bool DirectOutput = true;
        public bool FavouriteScenes = true;
        public int TvSystem = 0;

        /// <summary>
        /// The device that the running program talks to.
        /// </summary>
        public static DevicePlugin Current { get; private set; }

        /// <summary>
        /// Makes a new player and answers both Java classes with it.
        /// </summary>
        public static DevicePlugin Install()
        {
            Current = new DevicePlugin();
            AndroidJavaClass.Register(BridgeClassName, Current);
            AndroidJavaClass.Register(AndroidClassName, Current);
            return Current;
        }

        public string GetModelName()
        {
            return ModelName;
        }

        public string GetDisplayName()
        {
            return DisplayName;
        }

        public string GetRemoteModel()
        {
            return RemoteModel;
        }

        public bool IsPlayerWorksWithToken()
        {
            return WorksWithToken;
        }

        public bool IsPlayerAmLogic()
        {
            return AmLogic;
        }

        public bool IsPlayer4K()
        {
            return Player4K;
        }

        public bool IsPlayerHDR()
        {
            return HDR;
        }

        public bool IsPlayerDolbyVision()
        {
            return DolbyVision;
        }

        public bool IsPlayerBlurayMenuAvailable()
        {
            return BlurayMenu;
        }

        public bool IsPlayerDirectOutputAvailable()
        {
            return DirectOutput;
        }

        public bool IsPlayerFavouriteScenesAvailable()
        {
            return FavouriteScenes;
        }

        public int GetTvSystem()
        {
            return TvSystem;
        }

        public void SetTvSystem(int tvSystem)
        {
            TvSystem = tvSystem;
        }
    }
}

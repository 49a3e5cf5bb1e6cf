/*
 * Forwards calls to static methods of a firmware plug-in's Java class, each under the same name as
 * the C# method, and converts some answers. Share and server lists become FolderInfo arrays, a
 * mount answer becomes a MountResult, and play answers become a PlayErrorCode, where any text that
 * is not a code name counts as Failed. GetSharedFolders and Mount are written as coroutines but do
 * all their work in the first step and then hand the result to a callback, so a caller can yield
 * on them or step them once. GetSubnetServers is called only for its effect;
 * GetSubnetServersResult then reads the servers the plug-in reports.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Valvatro.Api.Common;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// The player's firmware plug-in, reached through its Java class.
    /// </summary>
    public class ValvatroPluginFirmwareBridge
    {
        private const string PluginClassName = "com.brimemex.valvatro.pluginandroid.Bridge";

        /// <summary>
        /// Builds a new Java class handle on each access; no handle is kept between calls.
        /// </summary>
        private static AndroidJavaClass Plugin
        {
            get { return new AndroidJavaClass(PluginClassName); }
        }

        public void Command(string command)
        {
            Plugin.CallStatic("Command", command);
        }

        public long GetAvailableSpace()
        {
            return Plugin.CallStatic<long>("GetAvailableSpace");
        }

        public string GetBookmark(string videoMountPath)
        {
            return Plugin.CallStatic<string>("GetBookmark", videoMountPath);
        }

        public string GetDisplayName()
        {
            return Plugin.CallStatic<string>("GetDisplayName");
        }

        public string GetModelName()
        {
            return Plugin.CallStatic<string>("GetModelName");
        }

        public string GetPackageVersion(string packageName)
        {
            return Plugin.CallStatic<string>("GetPackageVersion", packageName);
        }

        public string GetRemoteModel()
        {
            return Plugin.CallStatic<string>("GetRemoteModel");
        }

        /// <summary>
        /// The shares of a server for the credentials given, as "\\server\share" entries; none
        /// when the server refuses the credentials.
        /// </summary>
        public IEnumerator GetSharedFolders(FolderInfo folderInfo, string user, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult)
        {
            // The plug-in call runs on the first MoveNext, so the lookup blocks the frame that
            // steps the coroutine; it never waits across frames.
            string[] shares = Plugin.CallStatic<string[]>("GetSharedFolders", folderInfo.Name, user, cryptedPassword, workgroup);
            // With no callback the shares are fetched but the result is dropped.
            if (onResult != null)
                onResult(shares.Select(share => FolderInfo.Create(share, "\\\\" + folderInfo.Name + "\\" + share, FolderInfoType.SharedFolder)).ToArray());
            yield break;
        }

        public void GetSubnetServers()
        {
            Plugin.CallStatic("GetSubnetServers");
        }

        /// <summary>
        /// The servers that the subnet scan has found so far; the plug-in gives "name|workgroup".
        /// </summary>
        public FolderInfo[] GetSubnetServersResult()
        {
            return Plugin.CallStatic<string[]>("GetSubnetServersResult").Select(server =>
            {
                // Each entry must hold a '|': "NAS1|HOME" gives a server named NAS1 at path \\NAS1
                // in workgroup HOME; any parts after a second '|' are ignored.
                string[] nameAndWorkgroup = server.Split('|');
                FolderInfo folderInfo = FolderInfo.Create(nameAndWorkgroup[0], "\\\\" + nameAndWorkgroup[0], FolderInfoType.ServerDevice);
                folderInfo.Workgroup = nameAndWorkgroup[1];
                return folderInfo;
            }).ToArray();
        }

        public string GetTaskStatus(string taskName)
        {
            return Plugin.CallStatic<string>("GetTaskStatus", taskName);
        }

        public int GetTvSystem()
        {
            return Plugin.CallStatic<int>("GetTvSystem");
        }

        public string[] GetUsbList()
        {
            return Plugin.CallStatic<string[]>("GetUsbList");
        }

        public bool IsBookmarkAvailable()
        {
            return Plugin.CallStatic<bool>("IsBookmarkAvailable");
        }

        public bool IsPackageInstalled(string packageName)
        {
            return Plugin.CallStatic<bool>("IsPackageInstalled", packageName);
        }

        public bool IsPlayer4K()
        {
            return Plugin.CallStatic<bool>("IsPlayer4K");
        }

        public bool IsPlayerAmLogic()
        {
            return Plugin.CallStatic<bool>("IsPlayerAmLogic");
        }

        public bool IsPlayerBlurayMenuAvailable()
        {
            return Plugin.CallStatic<bool>("IsPlayerBlurayMenuAvailable");
        }

        public bool IsPlayerDirectOutputAvailable()
        {
            return Plugin.CallStatic<bool>("IsPlayerDirectOutputAvailable");
        }

        public bool IsPlayerDolbyVision()
        {
            return Plugin.CallStatic<bool>("IsPlayerDolbyVision");
        }

        public bool IsPlayerFavouriteScenesAvailable()
        {
            return Plugin.CallStatic<bool>("IsPlayerFavouriteScenesAvailable");
        }

        public bool IsPlayerHDR()
        {
            return Plugin.CallStatic<bool>("IsPlayerHDR");
        }

        public bool IsPlayerSharedFolderAvailable(string playerName)
        {
            return Plugin.CallStatic<bool>("IsPlayerSharedFolderAvailable", playerName);
        }

        public bool IsPlayerWorksWithToken()
        {
            return Plugin.CallStatic<bool>("IsPlayerWorksWithToken");
        }

        public bool IsVideoCanceled()
        {
            return Plugin.CallStatic<bool>("IsVideoCanceled");
        }

        /// <summary>
        /// The plug-in answers "Success" when the disc menu starts, "Failed" otherwise.
        /// </summary>
        public PlayErrorCode LaunchBlurayMenu(string path, bool isIso)
        {
            return ToPlayErrorCode(Plugin.CallStatic<string>("LaunchBlurayMenu", path, isIso));
        }

        /// <summary>
        /// Mounts a network share (\\host\share[\folder]); the plug-in answers "Mounted|localFolder" or the
        /// name of the failure (BadCredentials, BadHostName, BadSharedFolder, Failed).
        /// </summary>
        public IEnumerator Mount(string path, string host, string userName, string userCryptedPassword, Action<MountResult> onResult)
        {
            // A null answer becomes an empty string so Split still yields one element; the count
            // of 2 splits only at the first '|', so "Mounted|/mnt/share1" gives code text Mounted
            // and the local folder /mnt/share1 whole.
            var answer = (Plugin.CallStatic<string>("Mount", path, host, userName, userCryptedPassword) ?? string.Empty).Split(new[] { '|' }, 2);
            MountErrorCode code;
            // Empty or unknown text maps to Failed; Enum.TryParse here is case-sensitive and also
            // accepts numeric text.
            if (!Enum.TryParse(answer[0], out code))
                code = MountErrorCode.Failed;
            onResult?.Invoke(new MountResult
            {
                MountErrorCode = code,
                MountedPath = code == MountErrorCode.Mounted && answer.Length == 2 ? answer[1] : null,
            });
            yield break;
        }

        /// <summary>
        /// Plays from beginInSeconds to endInSeconds (0 = to the end); the last flag lets the player
        /// keep a bookmark of the video. The plug-in answers "Success" or "Failed".
        /// </summary>
        public PlayErrorCode PlayVideoWithTimers(string path, int beginInSeconds, int endInSeconds, bool keepBookmark)
        {
            return ToPlayErrorCode(Plugin.CallStatic<string>("PlayVideoWithTimers", path, beginInSeconds, endInSeconds, keepBookmark));
        }

        /// <summary>
        /// Used by LaunchBlurayMenu and PlayVideoWithTimers: the plug-in's text must match a
        /// PlayErrorCode name exactly, and null, empty or unknown text becomes Failed.
        /// </summary>
        private static PlayErrorCode ToPlayErrorCode(string answer)
        {
            PlayErrorCode code;
            return Enum.TryParse(answer, out code) ? code : PlayErrorCode.Failed;
        }

        public void SetIsPlaying(bool isPlaying)
        {
            Plugin.CallStatic("SetIsPlaying", isPlaying);
        }

        public void SetTvSystem(int tvSystem)
        {
            Plugin.CallStatic("SetTvSystem", tvSystem);
        }

        public void ShowImage(string path)
        {
            Plugin.CallStatic("ShowImage", path);
        }
    }
}

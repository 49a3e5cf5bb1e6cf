/*
 * Lists and browses storage for the Android player: fixed root entries, USB volumes read from
 * mount folders or from an XML storage list, network servers found by a subnet scan in the
 * firmware bridge, and SMB shares read through a mount point. Browsing methods are coroutines that
 * report through a callback; most report once, while GetDevices reports on every poll.
 * TestCredential stores User and CryptedPassword only when they return shares, and later folder,
 * share and network folder requests reuse them. Network paths are mounted into ContextualPath,
 * read as local directories, and the returned paths are rewritten back to UNC form.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.FolderMobile;
using Assets.Scripts.Exceptions;
using Assets.Scripts.Helpers.PathHelpers;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;
using Valvatro.Api.Common.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    #region class AndroidPlayerBrowsingHelper
    /// <summary>
    /// Android implementation of the browsing helper: local drives come from mount folders or a
    /// storage list file, network servers and shares from the firmware bridge and the Valvatro
    /// client.
    /// </summary>
    public class AndroidPlayerBrowsingHelper : AbstractBrowsingHelper
    {
        /// <summary>
        /// Returns two fixed root entries, the share drives and the local drives, both with empty
        /// paths; nothing is awaited, so the callback runs on the first step of the coroutine.
        /// </summary>
        public override IEnumerator GetLocalDevices(Action<FoldersResult> onGetDevicesCompleted)
        {
            List<FolderInfo> devices = new List<FolderInfo>();
            devices.Add(FolderInfo.Create(FolderSelectComponent.ValvatroShareDrives, "", FolderInfoType.ValvatroShareDevice));
            devices.Add(FolderInfo.Create(FolderSelectComponent.LocalDrives, "", FolderInfoType.LocalDevice));

            FoldersResult result = new FoldersResult()
            {
                ErrorCode = ErrorCode.Ok,
                Folders = devices.ToArray()
            };

            if (onGetDevicesCompleted != null)
                onGetDevicesCompleted(result);
            yield break;
        }

        public override IEnumerator TestCredential(FolderInfo folderInfo, string username, string cryptedPassword, Action<bool> onResult)
        {
            // Without a callback there is nothing to report, so the share lookup is skipped
            // entirely.
            if (onResult == null)
                yield break;

            FolderInfo[] result = null;
            // The credentials count as valid when the bridge lists at least one share for the
            // server; a null or empty list means failure.
            yield return GetSmbShares(folderInfo, username, cryptedPassword, folderInfo.Workgroup, shares => { result = shares; });

            if (result != null && result.Length > 0)
            {
                // Stored only on success, so a failed test leaves the credentials used by
                // GetFolders and GetNetworkFolderInfo unchanged.
                User = username;
                CryptedPassword = cryptedPassword;
                onResult(true);
            }
            else
                onResult(false);
        }

        public override string GetNetbiosName()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Finds the label of the volume holding path: an exact mount path match first, then any
        /// mount path that is a directory prefix. With "/storage/ABCD" mapped to "MyDisk",
        /// "/storage/ABCD/Music" returns "MyDisk", while "/storage/ABCDE" returns null because the
        /// prefix must be followed by a slash.
        /// </summary>
        public override string GetLabelIfAny(string path)
        {
            // In the editor no labels are looked up, so every path gets null.
            if (ApplicationHelper.IsRunningInEditor)
                return null;

            if (_volumeLabels.ContainsKey(path))
                return _volumeLabels[path];

            foreach (KeyValuePair<string, string> keyValuePair in _volumeLabels)
            {
                if (path.StartsWith(keyValuePair.Key + "/"))
                {
                    return keyValuePair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills _volumeLabels from the bridge's USB list, adding or overwriting the label for each
        /// mount path; entries for volumes no longer listed stay in the map, and a null list leaves
        /// the map as it is.
        /// </summary>
        public override void ReloadVolumeLabels()
        {
            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
            string[] volumeInfos = bridge.GetUsbList();

            if (volumeInfos == null)
                return;

            foreach (string volumeInfo in volumeInfos)
            {
                // Each entry is expected as "mountPath|label", e.g. "/storage/ABCD|MyDisk"; an
                // entry without a label leaves a single element, and no label is stored for it.
                string[] mounPathAndLabel = volumeInfo.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (mounPathAndLabel.Length < 2)
                    continue;
                if (_volumeLabels.ContainsKey(mounPathAndLabel[0]) == false)
                    _volumeLabels.Add(mounPathAndLabel[0], mounPathAndLabel[1]);
                else
                    _volumeLabels[mounPathAndLabel[0]] = mounPathAndLabel[1];
            }
        }

        /// <summary>
        /// Starts the subnet server scan in the bridge and tells the user discovery is running;
        /// GetDevices later reads the results by polling the same task.
        /// </summary>
        public override void StartScanIpAdress()
        {
            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
            bridge.GetSubnetServers();
            NotificatorComponent.Instance.Show("Messages.NetworkDiscovery", NotificationType.Information);
        }

        /// <summary>
        /// Reads the state of the bridge's subnet scan task. A completed task reports its result
        /// once, a running task is polled every three seconds and reports the current partial list
        /// each time, and any other status reports null.
        /// </summary>
        public override IEnumerator GetDevices(Action<FolderInfo[]> onGetDevicesCompleted)
        {
            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
            string statut = bridge.GetTaskStatus("getSubnetServers");
            switch (statut)
            {
                case "COMPLETED":
                    FolderInfo[] result = GetSubNetResult(bridge);
                    onGetDevicesCompleted(result);
                    break;
                case "RUNNING":
                    while (statut == "RUNNING")
                    {
                        // The status is refreshed before the results are read, so the pass in
                        // which the task leaves RUNNING still reports a list fetched after that
                        // change; then the loop ends.
                        statut = bridge.GetTaskStatus("getSubnetServers");
                        result = GetSubNetResult(bridge);
                        if (onGetDevicesCompleted != null)
                            onGetDevicesCompleted(result);
                        yield return new WaitForSeconds(3);
                    }
                    break;
                default:
                    if (onGetDevicesCompleted != null)
                        onGetDevicesCompleted(null);
                    break;
            }
        }

        private static FolderInfo[] GetSubNetResult(ValvatroPluginFirmwareBridge bridge)
        {
            return bridge.GetSubnetServersResult();
        }

        /// <summary>
        /// Lists the children of the last entry of pathList, the folder being browsed, choosing the
        /// source by its browse method and type. The callback gets null when pathList is empty and
        /// otherwise one FoldersResult; a branch that finds nothing leaves a result with no
        /// folders.
        /// </summary>
        public override IEnumerator GetFolders(List<FolderInfo> pathList, Action<FoldersResult> onRefreshCompleted)
        {
            var resultFolder = new FoldersResult();
            var path = pathList.LastOrDefault();

            if (path == null)
            {
                onRefreshCompleted(null);
                yield break;
            }

            if (path.BrowseStorageMethod == BrowseStorageMethod.Smb)
            {
                // SMB entries are read through the client, with the first server device in the
                // path as host and the stored credentials; without such a host the result stays
                // empty.
                var host = pathList.Where(k => k.FolderInfoType == FolderInfoType.ServerDevice).FirstOrDefault();
                if (host != null)
                {
                    yield return ValvatroClient.GetFolderRequest(path.Path, User, host.Name, host.Workgroup, CryptedPassword, k => { resultFolder = k; });
                }
            }
            else
            {
                switch (path.FolderInfoType)
                {
                    case FolderInfoType.LocalDevice:
                        // The local device entry expands into the attached storage volumes.
                        FolderInfo[] androidStorages = GetAndroidStorage();
                        resultFolder.Folders = androidStorages.ToArray();
                        resultFolder.ErrorCode = Valvatro.Api.Common.ErrorCode.Ok;
                        break;

                    case FolderInfoType.ValvatroShareDevice:
                        yield return GetValvatroShareDevices(result => { resultFolder = result; });
                        break;

                    case FolderInfoType.ServerDevice:
                        ValvatroBusiness.Instance.Configuration.GetCredential(path.Name);
                        if (resultFolder.Folders == null)
                        {
                            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
                            resultFolder.Folders = null;
                            // Shares come from the bridge first; its callback replaces Folders
                            // with whatever the bridge returns.
                            yield return bridge.GetSharedFolders(path, User, CryptedPassword, path.Workgroup, r => { resultFolder.Folders = r; });
                        }

                        resultFolder.ErrorCode = Valvatro.Api.Common.ErrorCode.Ok;
                        // Outside the cloud configuration the client's listing of the server is
                        // merged in: its LocalFolder entries are appended after the shares, and a
                        // null reply keeps just the shares.
                        if (ValvatroBusiness.Instance.IsValvatroCloud == false)
                        {
                            yield return ValvatroClient.GetFolderRequest(path.Path, User, path.Name, path.Workgroup, CryptedPassword, k =>
                            {
                                var folders = new List<FolderInfo>();
                                if (resultFolder.Folders != null)
                                    folders.AddRange(resultFolder.Folders);

                                if (k != null && k.Folders != null)
                                    folders.AddRange(k.Folders.Where(folder => folder.FolderInfoType == FolderInfoType.LocalFolder));

                                resultFolder.Folders = folders.ToArray();
                            });
                        }
                        break;

                    case FolderInfoType.SharedFolder:
                    case FolderInfoType.SharedFolderSub:
                    case FolderInfoType.LocalFolder:
                        // Paths not under a local device are network paths: a share is mounted when
                        // browsed and read through its mount point in ContextualPath.
                        if (pathList.All(k => k.FolderInfoType != FolderInfoType.LocalDevice))
                        {
                            // ForgetMountOfOtherShare runs before the null check, so any change it
                            // makes to ContextualPath is seen here; a mount is requested only when
                            // no contextual path is held.
                            ForgetMountOfOtherShare(pathList);
                            if (ContextualPath == null)
                            {
                                var folder = GetFolderFromCurrentPath(pathList);
                                yield return AbstractPathHelper.Instance.MountAndGetContextualPath(folder, result => { ContextualPath = result; });
                            }

                            // If mounting produced no path, ContextualPath stays null and the
                            // result keeps no folders and its default error code.
                            if (ContextualPath != null)
                            {
                                // The first two segments of the UNC path are server and share, the
                                // rest is the folder inside the mount. For \\srv\music\a\b with
                                // ContextualPath "/mnt/x", this reads "/mnt/x/a/b" and refPath is
                                // \\srv\music.
                                var split = path.Path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                                var contextualFolder = ContextualPath + "/" + string.Join("/", split.Skip(2).ToArray());
                                
                                resultFolder.Folders = GetFoldersFromUnity(contextualFolder);
                                resultFolder.ErrorCode = Valvatro.Api.Common.ErrorCode.Ok;
                                string refPath = "\\\\" + String.Join("\\", split.Take(2).ToArray());

                                if (resultFolder != null && resultFolder.Folders != null)
                                    foreach (var folderInfo in resultFolder.Folders)
                                    {
                                        // Maps each returned mount path back to UNC form, so
                                        // "/mnt/x/a/b/c" becomes \\srv\music\a\b\c.
                                        folderInfo.Path = folderInfo.Path.Replace(ContextualPath, refPath).Replace("/", "\\");
                                    }
                            }
                        }
                        else
                        {
                            // Under a local device the path is already a local directory and is
                            // read directly.
                            resultFolder.Folders = GetFoldersFromUnity(path.Path);
                            resultFolder.ErrorCode = Valvatro.Api.Common.ErrorCode.Ok;
                        }
                        break;
                }
            }
            onRefreshCompleted(resultFolder);
        }

        /// <summary>
        /// Lists the files of the last entry of pathList with the same mount and path rewriting as
        /// GetFolders, applied to FilesWithPath. The callback receives null when no contextual path
        /// could be obtained for a network path.
        /// </summary>
        public override IEnumerator GetFiles(List<FolderInfo> pathList, string[] extensions, Action<FilesResult> onRefreshCompleted)
        {
            FilesResult resultFile = null;
            var path = pathList.LastOrDefault();

            if (pathList.All(k => k.FolderInfoType != FolderInfoType.LocalDevice))
            {
                ForgetMountOfOtherShare(pathList);
                if (ContextualPath == null)
                {
                    var folder = GetFolderFromCurrentPath(pathList);
                    yield return AbstractPathHelper.Instance.MountAndGetContextualPath(folder, result => { ContextualPath = result; });
                }

                if (ContextualPath != null)
                {
                    var split = path.Path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                    var contextualFolder = ContextualPath + "/" + string.Join("/", split.Skip(2).ToArray());
                    resultFile = GetFilesFromUnity(contextualFolder, extensions);
                    string refPath = "\\\\" + String.Join("\\", split.Take(2).ToArray());

                    if (resultFile != null && resultFile.FilesWithPath != null)
                    {
                        List<string> filesWithPath = new List<string>();
                        foreach (var file in resultFile.FilesWithPath)
                        {
                            filesWithPath.Add(file.Replace(ContextualPath, refPath).Replace("/", "\\"));
                        }
                        resultFile.FilesWithPath = filesWithPath.ToArray();
                    }
                }
            }
            else if (pathList.Any(k => k.FolderInfoType == FolderInfoType.LocalDevice))
            {
                // Local devices need no mount; files are read at the path as given.
                resultFile = GetFilesFromUnity(path.Path, extensions);
            }

            onRefreshCompleted(resultFile);
        }

        /// <summary>
        /// When the bridge's IsPlayerAmLogic check passes, the volumes come from the storage list
        /// file; otherwise the mount folders are scanned.
        /// </summary>
        public FolderInfo[] GetAndroidStorage()
        {
            Debug.Log("GetAndroidStorage");
            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();

            if (bridge.IsPlayerAmLogic())
                return GetExternalDevicesFromDuneXML();

            return GetExternalDevicesFromUnity();
        }

        /// <summary>
        /// Reads the XML storage list and turns each storage into a local folder under the storage
        /// mount root; a missing file throws from the FileStream constructor and is not caught
        /// here.
        /// </summary>
        private FolderInfo[] GetExternalDevicesFromDuneXML()
        {
            var filename = "/tmp/run/storage_list.xml";
            var devices = new List<FolderInfo>();
            StorageListDune storageList;
            var serializer = new XmlSerializer(typeof(StorageListDune));
            using (var fileStream = new FileStream(filename, FileMode.Open))
            {
                storageList = (StorageListDune)serializer.Deserialize(fileStream);
            }
            foreach (Storage storage in storageList.Storages)
            {
                // The label serves as both display name and volume label; the path joins the mount
                // root with the storage's name element.
                devices.Add(FolderInfo.Create(storage.Label, "/tmp/mnt/storage/" + storage.Name, FolderInfoType.LocalFolder, BrowseStorageMethod.Unity, storage.Label));
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Scans the drive mount folder, which differs on the 4K player, and lists each subfolder
        /// as a volume except system entries. Any exception is logged and the volumes gathered so
        /// far are returned, an empty array if the folder could not be listed.
        /// </summary>
        private FolderInfo[] GetExternalDevicesFromUnity()
        {
            var devices = new List<FolderInfo>();

            try
            {
                string driveMountPath = "/mnt/media_rw/";

                ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
                if (bridge.IsPlayer4K())
                    driveMountPath = "/storage/";

                var directories = System.IO.Directory.GetDirectories(driveMountPath);

                var skippedDirectories = new HashSet<string>()
                {
                    "/storage/ls",
                    "/storage/emulated",
                    "/storage/self",
                };
                foreach (var directory in directories)
                {
                    // The skip set is matched case-insensitively through lowercasing, while the
                    // sdcard prefix check is case-sensitive; the folder path serves as both name
                    // and path.
                    if (skippedDirectories.Contains(directory.ToLowerInvariant()) == false && !directory.StartsWith("/storage/sdcard"))
                    {
                        string label = GetLabelIfAny(directory);
                        devices.Add(FolderInfo.Create(directory, directory, FolderInfoType.LocalFolder, BrowseStorageMethod.Unity, label));
                    }
                }
            }
            catch ( Exception e)
            {
                Debug.LogWarning(e);
            }
            return devices.ToArray();
        }

        /// <summary>
        /// Asks the Java plugin bridge for the shares of device through an SMB URL and returns them
        /// as shared folders with UNC paths, or null on any exception.
        /// </summary>
        public FolderInfo[] GetSmbShares(string device, string user, string password)
        {
            try
            {
                string url = "smb://";
                if (string.IsNullOrEmpty(user) == false)
                {
                    url += user;
                    if (string.IsNullOrEmpty(password) == false)
                        url += ":" + password;
                    url += "@";
                }
                url += device + "/";

                Debug.Log("GetSmbShares : " + device);

                AndroidJavaClass bridge = new AndroidJavaClass("com.brimemex.valvatro.pluginandroid.Bridge");
                string[] shares = bridge.CallStatic<string[]>("GetFoldersFromPath", url, false);

                return shares.Select(shareName =>
                {
                    // Each share becomes \\device\share, so share "music" on "nas" gives
                    // \\nas\music.
                    string path = "\\\\" + device + "\\" + shareName;
                    return FolderInfo.Create(shareName, path, FolderInfoType.SharedFolder, BrowseStorageMethod.Unity);
                }).ToArray();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Coroutine form used by TestCredential; the bridge delivers the share list straight to
        /// onResult.
        /// </summary>
        protected override IEnumerator GetSmbShares(FolderInfo folderInfo, string username, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult)
        {
            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
            yield return bridge.GetSharedFolders(folderInfo, username, cryptedPassword, workgroup, onResult);
        }
        public override bool IsPlayerSharedFolderAvailable(string playerName)
        {
            ValvatroPluginFirmwareBridge bridge = new ValvatroPluginFirmwareBridge();
            return bridge.IsPlayerSharedFolderAvailable(playerName);
        }

        /// <summary>
        /// Describes a network folder using the host device's name and the credentials the helper
        /// currently holds; the volume label is the device's string form.
        /// </summary>
        public override Folder GetNetworkFolderInfo(string path, FolderType type, FolderInfo folderInfoDevice)
        {
            return new Folder()
            {
                Path = path,
                Type = type,
                Host = folderInfoDevice.Name,
                UserName = User,
                UserCryptedPassword = CryptedPassword,
                VolumeLabel = folderInfoDevice.ToString()
            };
        }
    }
    #endregion
}

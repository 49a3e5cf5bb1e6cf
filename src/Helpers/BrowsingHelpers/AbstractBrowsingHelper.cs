using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using UnityEngine;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    /// <summary>
    /// Lists the player's devices, drives, network servers, shares, folders and files; one
    /// implementation per player family.
    /// </summary>
    public abstract class AbstractBrowsingHelper : MonoBehaviour
    {
        public static AbstractBrowsingHelper Instance { get; private set; }

        /// <summary>
        /// Volume label by mount path of the removable drives.
        /// </summary>
        protected Dictionary<string, string> _volumeLabels = new Dictionary<string, string>();

        private void Awake()
        {
            Instance = this;
            ReloadVolumeLabels();
        }

        public abstract IEnumerator GetDevices(Action<FolderInfo[]> onGetDevicesCompleted);

        public abstract IEnumerator GetFiles(List<FolderInfo> pathList, string[] extensions, Action<FilesResult> onRefreshCompleted);

        /// <summary>
        /// The files of a local folder whose extension is one of the given ones (any case, with
        /// or without the dot).
        /// </summary>
        protected FilesResult GetFilesFromUnity(string path, string[] extensions)
        {
            var wanted = new HashSet<string>(extensions.Select(k => k.TrimStart('.')), StringComparer.OrdinalIgnoreCase);
            return new FilesResult
            {
                FilesWithPath = Directory.GetFiles(path)
                    .Where(k => wanted.Contains(Path.GetExtension(k).TrimStart('.')))
                    .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                    .ToArray()
            };
        }

        /// <summary>
        /// The network folder to mount for a path list: the share named by the first two parts of
        /// the last path ("\\server\share\..."), on the server entry of the list (else the server
        /// the path names), with the credentials kept by TestCredential.
        /// </summary>
        protected Folder GetFolderFromCurrentPath(List<FolderInfo> pathList)
        {
            var path = pathList.Last();
            var split = path.Path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            var server = pathList.FirstOrDefault(k => k.FolderInfoType == FolderInfoType.ServerDevice)
                ?? FolderInfo.Create(split[0], "", FolderInfoType.ServerDevice);
            return GetNetworkFolderInfo("\\\\" + string.Join("\\", split.Take(2).ToArray()), FolderType.Network, server);
        }

        public abstract IEnumerator GetFolders(List<FolderInfo> pathList, Action<FoldersResult> onRefreshCompleted);

        /// <summary>
        /// The sub-folders of a local folder, sorted by name, hidden ones (hidden attribute or a
        /// name starting with a dot) left out.
        /// </summary>
        protected FolderInfo[] GetFoldersFromUnity(string path)
        {
            return Directory.GetDirectories(path)
                .Where(k => Path.GetFileName(k).StartsWith(".") == false
                    && (new DirectoryInfo(k).Attributes & FileAttributes.Hidden) == 0)
                .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                .Select(k => FolderInfo.Create(Path.GetFileName(k), k, FolderInfoType.LocalFolder))
                .ToArray();
        }

        public abstract string GetLabelIfAny(string path);

        public abstract IEnumerator GetLocalDevices(Action<FoldersResult> onGetDevicesCompleted);

        public abstract string GetNetbiosName();

        public abstract Folder GetNetworkFolderInfo(string path, FolderType type, FolderInfo folderInfoDevice);

        protected abstract IEnumerator GetSmbShares(FolderInfo folderInfo, string username, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult);

        /// <summary>
        /// Folders under which the player mounts its removable drives, one drive per sub-folder.
        /// </summary>
        private static readonly string[] RemovableRoots = { "/storage/", "/mnt/media_rw/", "/tmp/mnt/storage/" };

        /// <summary>
        /// Name of the file, at the root of a removable drive, that holds the drive's id.
        /// </summary>
        public const string StorageIdFileName = ".valvatro-storage-id";

        /// <summary>
        /// The id of the removable drive holding the path, read from the drive; with createIfMissing a
        /// drive without one is given a new id. Guid.Empty for a path on no removable drive.
        /// </summary>
        public Guid GetStorageId(string path, bool createIfMissing)
        {
            path = (path ?? string.Empty).Replace("\\", "/");
            var root = RemovableRoots.FirstOrDefault(k => path.StartsWith(k));
            var drive = root == null ? null : path.Substring(root.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            if (drive == null)
                return Guid.Empty;
            try
            {
                Guid id;
                var idFile = Path.Combine(root, drive, StorageIdFileName);
                if (File.Exists(idFile) && Guid.TryParse(File.ReadAllText(idFile).Trim(), out id))
                    return id;
                if (!createIfMissing || !Directory.Exists(Path.Combine(root, drive)))
                    return Guid.Empty;
                id = Guid.NewGuid();
                File.WriteAllText(idFile, id.ToString());
                return id;
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// The players of the subnet that share folders, as servers whose shares can be listed;
        /// scans the subnet first when no scan has completed.
        /// </summary>
        protected IEnumerator GetValvatroShareDevices(Action<FoldersResult> onResult)
        {
            var bridge = new ValvatroPluginFirmwareBridge();
            string status = bridge.GetTaskStatus("getSubnetServers");
            if (status != "COMPLETED" && status != "RUNNING")
                bridge.GetSubnetServers();
            while (bridge.GetTaskStatus("getSubnetServers") == "RUNNING")
                yield return null;

            var servers = bridge.GetSubnetServersResult() ?? new FolderInfo[0];
            onResult(new FoldersResult
            {
                ErrorCode = ErrorCode.Ok,
                Folders = servers.Where(k => IsPlayerSharedFolderAvailable(k.Name)).ToArray()
            });
        }

        public abstract bool IsPlayerSharedFolderAvailable(string playerName);

        public abstract void ReloadVolumeLabels();

        public abstract void StartScanIpAdress();

        public abstract IEnumerator TestCredential(FolderInfo folderInfo, string username, string cryptedPassword, Action<bool> onResult);

        /// <summary>
        /// Local folder where the share being browsed is mounted.
        /// </summary>
        protected string ContextualPath { get; set; }

        private string _contextualShare;

        /// <summary>
        /// Forgets ContextualPath when the path list names another share than the one it was
        /// mounted for, so that this share is mounted.
        /// </summary>
        protected void ForgetMountOfOtherShare(List<FolderInfo> pathList)
        {
            var share = GetFolderFromCurrentPath(pathList).Path;
            if (share != _contextualShare)
                ContextualPath = null;
            _contextualShare = share;
        }

        protected string CryptedPassword { get; set; }

        protected string User { get; set; }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    public abstract class AbstractBrowsingHelper
    {
        public static AbstractBrowsingHelper Instance { get; private set; }

        protected Dictionary<string, string> _volumeLabels;

        public abstract IEnumerator GetDevices(Action<FolderInfo[]> onGetDevicesCompleted);

        public abstract IEnumerator GetFiles(List<FolderInfo> pathList, string[] extensions, Action<FilesResult> onRefreshCompleted);

        protected FilesResult GetFilesFromUnity(string path, string[] extensions)
        {
            throw new NotImplementedException();
        }

        protected Folder GetFolderFromCurrentPath(List<FolderInfo> pathList)
        {
            throw new NotImplementedException();
        }

        public abstract IEnumerator GetFolders(List<FolderInfo> pathList, Action<FoldersResult> onRefreshCompleted);

        protected FolderInfo[] GetFoldersFromUnity(string path)
        {
            throw new NotImplementedException();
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

        protected IEnumerator GetValvatroShareDevices(Action<FoldersResult> onResult)
        {
            throw new NotImplementedException();
        }

        public abstract bool IsPlayerSharedFolderAvailable(string playerName);

        public abstract void ReloadVolumeLabels();

        public abstract void StartScanIpAdress();

        public abstract IEnumerator TestCredential(FolderInfo folderInfo, string username, string cryptedPassword, Action<bool> onResult);

        protected string ContextualPath { get; set; }

        protected string CryptedPassword { get; set; }

        protected string User { get; set; }
    }
}

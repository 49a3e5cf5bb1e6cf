using System;
using System.Collections;
using System.Collections.Generic;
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

        public Guid GetStorageId(string path, bool flag)
        {
            throw new NotImplementedException();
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

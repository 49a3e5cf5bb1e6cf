using System;

namespace Valvatro.Api.Common
{
    public class FolderInfo
    {
        public static FolderInfo Create(string name, string path, FolderInfoType folderInfoType, BrowseStorageMethod browseStorageMethod = BrowseStorageMethod.Unity, string volumeLabel = null)
        {
            throw new NotImplementedException();
        }

        public BrowseStorageMethod BrowseStorageMethod { get; set; }

        public FolderInfoType FolderInfoType { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Workgroup { get; set; }
    }
}

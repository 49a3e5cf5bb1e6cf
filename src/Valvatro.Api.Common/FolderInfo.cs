namespace Valvatro.Api.Common
{
    /// <summary>
    /// One entry of the browser: a device, a server, a share or a folder, with the way its content
    /// is read.
    /// </summary>
    public class FolderInfo
    {
        public static FolderInfo Create(string name, string path, FolderInfoType folderInfoType, BrowseStorageMethod browseStorageMethod = BrowseStorageMethod.Unity, string volumeLabel = null)
        {
            return new FolderInfo
            {
                Name = name,
                Path = path,
                FolderInfoType = folderInfoType,
                BrowseStorageMethod = browseStorageMethod,
                VolumeLabel = volumeLabel
            };
        }

        public BrowseStorageMethod BrowseStorageMethod { get; set; }

        public FolderInfoType FolderInfoType { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Workgroup of a network server; null for other entries.
        /// </summary>
        public string Workgroup { get; set; }

        public string VolumeLabel { get; set; }

        /// <summary>
        /// The name to show: the volume label when there is one, else the name.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(VolumeLabel) ? Name : VolumeLabel;
        }
    }
}

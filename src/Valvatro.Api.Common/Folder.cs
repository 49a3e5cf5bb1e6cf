/*
 * A storage folder given by host, path, storage id, type, volume label and user credentials;
 * UserSettings holds a list of these.
 */
using System;

namespace Valvatro.Api.Common
{
    public class Folder
    {
        public string Host { get; set; }

        public string Path { get; set; }

        public Guid StorageId { get; set; }

        public FolderType Type { get; set; }

        public string UserCryptedPassword { get; set; }

        public string UserName { get; set; }

        public string VolumeLabel { get; set; }
    }
}

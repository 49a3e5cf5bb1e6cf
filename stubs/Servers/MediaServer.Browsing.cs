// Stand-in for the maker's media server, browsing area: lists the folders of a path on its own disks,
// or of a share of the network (the player's NetworkShares) that it reaches with the credentials of
// the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Device;

namespace Servers
{
    public partial class MediaServer
    {
        /// <summary>
        /// Name by which the server is known on the network.
        /// </summary>
        public string HostName = "valvatro-server";

        /// <summary>
        /// The server's own folders (its disks), as local paths.
        /// </summary>
        public List<string> OwnFolders = new List<string>();

        public class FolderRequest
        {
            public string Path;
            public string User;
            public string Host;
            public string Workgroup;
            public string CryptedPassword;
        }

        /// <summary>
        /// POST GetFolder {Path, User, Host, Workgroup, CryptedPassword}. On its own host, "\\host"
        /// lists its own folders and a path under one of them its sub-folders; on another host of
        /// the network, "\\host" lists the shares that the account opens and "\\host\share\..." the
        /// sub-folders; an account that opens no share is refused.
        /// </summary>
        [Route("GetFolder")]
        private Reply GetFolder(Request request)
        {
            var query = Read<FolderRequest>(request) ?? new FolderRequest();
            string path = query.Path ?? string.Empty;
            string[] parts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (string.Equals(query.Host, HostName, StringComparison.OrdinalIgnoreCase))
            {
                if (parts.Length == 0 || (parts.Length == 1 && string.Equals(parts[0], HostName, StringComparison.OrdinalIgnoreCase)))
                    return Folders(OwnFolders, k => k, "LocalFolder");
                if (OwnFolders.Any(k => path.StartsWith(k)) == false || Directory.Exists(path) == false)
                    return Result("NotFound");
                return Folders(Directory.GetDirectories(path), k => k, "LocalFolder");
            }

            var shares = DevicePlugin.Current == null ? new List<DevicePlugin.NetworkShare>()
                : DevicePlugin.Current.SharesFor(query.Host, query.User, query.CryptedPassword);
            if (shares.Count == 0)
                return Result("BadCredentials");
            string unc = "\\\\" + query.Host;
            if (parts.Length <= 1)
                return Folders(shares.Select(k => k.Name), k => unc + "\\" + k, "SharedFolder");
            var share = shares.FirstOrDefault(k => string.Equals(k.Name, parts[1], StringComparison.OrdinalIgnoreCase));
            string folder = share == null ? null : Path.Combine(new[] { share.LocalFolder }.Concat(parts.Skip(2)).ToArray());
            if (folder == null || Directory.Exists(folder) == false)
                return Result("NotFound");
            string prefix = unc + "\\" + string.Join("\\", parts.Skip(1));
            return Folders(Directory.GetDirectories(folder), k => prefix + "\\" + Path.GetFileName(k), "SharedFolderSub");
        }

        /// <summary>
        /// The folders, named after the last part of each, sorted by name, read through the server.
        /// </summary>
        private static Reply Folders(IEnumerable<string> folders, Func<string, string> pathOf, string folderInfoType)
        {
            return Json(new
            {
                ErrorCode = "Ok",
                Folders = folders.Select(k => new
                {
                    Name = Path.GetFileName(k.TrimEnd('/', '\\')),
                    Path = pathOf(k),
                    FolderInfoType = folderInfoType,
                    BrowseStorageMethod = "Smb",
                }).OrderBy(k => k.Name, StringComparer.OrdinalIgnoreCase).ToArray(),
            });
        }
    }
}

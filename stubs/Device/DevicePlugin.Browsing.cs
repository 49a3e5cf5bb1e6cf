// Stand-in for the player device, browsing part: the firmware plug-in's USB volume list, its subnet
// scan (a background task whose status is polled), the servers of the subnet with their shares and
// credentials, and the SMB listing of an smb:// address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Device
{
    /// <summary>
    /// A server of the player's subnet: its SMB shares, each mapped to a local folder, reached
    /// with its user name and password (none: guest access).
    /// </summary>
    public class SubnetServer
    {
        public string Name;
        public string Workgroup = "WORKGROUP";
        public string User;
        public string Password;

        /// <summary>
        /// True for a player of the family that shares its folders.
        /// </summary>
        public bool SharesPlayerFolders;

        /// <summary>
        /// Local folder by share name.
        /// </summary>
        public Dictionary<string, string> Shares = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool Accepts(string user, string password)
        {
            return string.IsNullOrEmpty(User) || (user == User && password == Password);
        }
    }

    public partial class DevicePlugin
    {
        public const string SubnetScanTask = "getSubnetServers";

        /// <summary>
        /// Label by mount path of the removable drives plugged in.
        /// </summary>
        public Dictionary<string, string> UsbVolumes = new Dictionary<string, string>();

        public List<SubnetServer> SubnetServers = new List<SubnetServer>();

        /// <summary>
        /// Game seconds the scan takes to find each server.
        /// </summary>
        public float ScanSecondsPerServer = 2f;

        private float? _scanStartedAt;

        /// <summary>
        /// One "mountPath|label" entry per removable drive.
        /// </summary>
        public string[] GetUsbList()
        {
            return UsbVolumes.Select(k => k.Key + "|" + k.Value).ToArray();
        }

        /// <summary>
        /// Starts (or restarts) the subnet scan.
        /// </summary>
        public void GetSubnetServers()
        {
            _scanStartedAt = Time.time;
        }

        /// <summary>
        /// IDLE before the first scan, RUNNING until every server has answered, then COMPLETED.
        /// </summary>
        public string GetTaskStatus(string taskName)
        {
            if (taskName != SubnetScanTask || _scanStartedAt == null)
                return "IDLE";
            return ServersFound() < SubnetServers.Count ? "RUNNING" : "COMPLETED";
        }

        /// <summary>
        /// The servers found so far, one "name|workgroup" entry each.
        /// </summary>
        public string[] GetSubnetServersResult()
        {
            return SubnetServers.Take(ServersFound()).Select(k => k.Name + "|" + k.Workgroup).ToArray();
        }

        /// <summary>
        /// The share names of a server for the credentials given; none when they are refused or
        /// the server is unknown.
        /// </summary>
        public string[] GetSharedFolders(string host, string user, string cryptedPassword, string workgroup)
        {
            SubnetServer server = FindServer(host);
            if (server == null || server.Accepts(user, cryptedPassword) == false)
                return new string[0];
            return server.Shares.Keys.ToArray();
        }

        public bool IsPlayerSharedFolderAvailable(string playerName)
        {
            SubnetServer server = FindServer(playerName);
            return server != null && server.SharesPlayerFolders;
        }

        /// <summary>
        /// Lists "smb://[user[:password]@]host/[share/path/]": the server's share names, or the
        /// sub-folder names of a path in a share. Refused credentials, an unknown host or share
        /// throw, as the plug-in does. The flag (false in the program) is not read.
        /// </summary>
        public string[] GetFoldersFromPath(string url, bool flag)
        {
            Uri uri = new Uri(url);
            string[] userInfo = Uri.UnescapeDataString(uri.UserInfo).Split(new[] { ':' }, 2);
            SubnetServer server = FindServer(uri.Host);
            if (server == null)
                throw new IOException("Unknown host " + uri.Host);
            if (server.Accepts(userInfo[0], userInfo.Length > 1 ? userInfo[1] : null) == false)
                throw new UnauthorizedAccessException("Logon failure on " + uri.Host);

            string[] parts = Uri.UnescapeDataString(uri.AbsolutePath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return server.Shares.Keys.ToArray();
            if (server.Shares.ContainsKey(parts[0]) == false)
                throw new IOException("No share " + parts[0] + " on " + uri.Host);

            string folder = Path.Combine(new[] { server.Shares[parts[0]] }.Concat(parts.Skip(1)).ToArray());
            return Directory.GetDirectories(folder).Select(Path.GetFileName).ToArray();
        }

        /// <summary>
        /// The server of that name on the subnet, or null.
        /// </summary>
        public SubnetServer FindServer(string name)
        {
            return SubnetServers.FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private int ServersFound()
        {
            if (_scanStartedAt == null)
                return 0;
            return Math.Min(SubnetServers.Count, (int)((Time.time - _scanStartedAt.Value) / ScanSecondsPerServer));
        }
    }
}

// Stand-in for the player device, browsing part: the firmware plug-in's USB volume list, its subnet
// scan (a background task whose status is polled), the servers of the subnet, the shares a server
// lists for an account (those of NetworkShares that the account opens), and the SMB listing of an
// smb:// address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Device
{
    /// <summary>
    /// A server of the player's subnet; its shares are the NetworkShares of that host.
    /// </summary>
    public class SubnetServer
    {
        public string Name;
        public string Workgroup = "WORKGROUP";

        /// <summary>
        /// True for a player of the family that shares its folders.
        /// </summary>
        public bool SharesPlayerFolders;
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
        /// The names of the shares of a host that the account opens (guest shares open to anyone);
        /// the workgroup is not checked.
        /// </summary>
        public string[] GetSharedFolders(string host, string user, string cryptedPassword, string workgroup)
        {
            return SharesFor(host, user, cryptedPassword).Select(k => k.Name).ToArray();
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
            List<NetworkShare> shares = SharesFor(uri.Host, userInfo[0].Length == 0 ? null : userInfo[0], userInfo.Length > 1 ? userInfo[1] : null);
            if (shares.Count == 0)
                throw new UnauthorizedAccessException("No share of " + uri.Host + " opens to this account");

            string[] parts = Uri.UnescapeDataString(uri.AbsolutePath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return shares.Select(k => k.Name).ToArray();
            NetworkShare share = shares.FirstOrDefault(k => string.Equals(k.Name, parts[0], StringComparison.OrdinalIgnoreCase));
            if (share == null)
                throw new IOException("No share " + parts[0] + " on " + uri.Host);
            string folder = Path.Combine(new[] { share.LocalFolder }.Concat(parts.Skip(1)).ToArray());
            return Directory.GetDirectories(folder).Select(Path.GetFileName).ToArray();
        }

        /// <summary>
        /// The shares of the host that the account opens: guest shares, and those of that account.
        /// </summary>
        public List<NetworkShare> SharesFor(string host, string user, string cryptedPassword)
        {
            return NetworkShares.Where(k => string.Equals(k.Host, host, StringComparison.OrdinalIgnoreCase)
                && (k.UserName == null || k.UserName == "guest" || (k.UserName == user && k.CryptedPassword == cryptedPassword))).ToList();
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

// Stand-in for the player device, start and update area: installed packages and their versions, and the
// shell commands the program runs (setprop kept as system properties).
using System.Collections.Generic;

namespace Device
{
    public partial class DevicePlugin
    {
        /// <summary>
        /// Installed packages: package name to version name.
        /// </summary>
        public Dictionary<string, string> InstalledPackages = new Dictionary<string, string>();

        /// <summary>
        /// Every command run, in order.
        /// </summary>
        public List<string> Commands = new List<string>();

        /// <summary>
        /// System properties written by "setprop name value".
        /// </summary>
        public Dictionary<string, string> Properties = new Dictionary<string, string>();

        public bool IsPackageInstalled(string packageName)
        {
            return packageName != null && InstalledPackages.ContainsKey(packageName);
        }

        public string GetPackageVersion(string packageName)
        {
            string version;
            return packageName != null && InstalledPackages.TryGetValue(packageName, out version) ? version : null;
        }

        public void Command(string command)
        {
            Commands.Add(command);
            string[] parts = command.Split(new[] { ' ' }, 3);
            if (parts.Length >= 2 && parts[0] == "setprop")
            {
                Properties[parts[1]] = parts.Length == 3 ? parts[2].Trim().Trim('"') : string.Empty;
            }
        }
    }
}

// Stand-in for the player's Android system: the Google accounts set up on the device (licence gate).
using System.Collections.Generic;

namespace Device
{
    public partial class DevicePlugin
    {
        /// <summary>
        /// E-mail addresses of the accounts set up on the device, the current one first.
        /// </summary>
        public List<string> AccountEmails = new List<string> { "living.room@example.com" };

        public string GetCurrentAndroidDeviceUserEmail()
        {
            return AccountEmails.Count > 0 ? AccountEmails[0] : null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Valvatro.Api.Common;

namespace Assets.Scripts.Models.Configuration
{
    public class ValvatroConfiguration
    {
        /// <summary>
        /// The credentials kept for a network host (matched without case), or null.
        /// </summary>
        public Folder GetCredential(string host)
        {
            return Credentials.FirstOrDefault(k => string.Equals(k.Host, host, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Credentials kept for network hosts: host, user name and crypted password.
        /// </summary>
        public List<Folder> Credentials { get; set; } = new List<Folder>();

        public bool AutoUseFourCC { get; set; }

        public string Ip { get; set; } = "127.0.0.1";

        public bool IsOffline { get; set; }

        public string LastCultureUsed { get; set; }

        public int LastGlobalAlertIndex { get; set; }

        public int Port { get; set; } = 8080;

        public bool UseTradeshowScreenSaver { get; set; }

        /// <summary>
        /// Address of the maker's cloud (licences, support).
        /// </summary>
        public string CloudUrl { get; set; } = "https://cloud.example/";

        /// <summary>
        /// Address of the update channel (versions and packages).
        /// </summary>
        public string UpdateUrl { get; set; } = "https://update.example/";

        /// <summary>
        /// Address of the video site's search API and watch pages.
        /// </summary>
        public string VideoSiteUrl { get; set; } = "https://video-site.example/";

        public string GlobalAlertUrl { get; set; } = "https://globalalert.example/GlobalAlert";

        public string MediaStorageUrl { get; set; } = "https://media-storage.example/";

        /// <summary>
        /// Port of the players' remote-control API.
        /// </summary>
        public int RemoteControlPort { get; set; } = 8990;
    }
}

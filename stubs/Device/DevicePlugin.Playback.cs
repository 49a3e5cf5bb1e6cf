// Stand-in for the player device, playback area: the network shares it can mount (each one a local
// folder), the videos it plays with their bookmarks ("position|duration"), a stop by the user, the
// Blu-ray menu, and the URLs handed to Android. Starting a video hands the screen to the external
// player, which pauses Unity until the video ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Device
{
    public partial class DevicePlugin
    {
        /// <summary>
        /// A share of a server on the network, seen by the player as a local folder.
        /// </summary>
        public class NetworkShare
        {
            public string Host;
            public string Name;
            public string LocalFolder;
            /// <summary>The account the share accepts ("guest" or null for open access to that name).</summary>
            public string UserName;
            public string CryptedPassword;
        }

        public List<NetworkShare> NetworkShares = new List<NetworkShare>();

        /// <summary>Network paths mounted, with the local folder of each.</summary>
        public Dictionary<string, string> Mounts = new Dictionary<string, string>();

        public bool Bookmarks = true;

        /// <summary>Length in seconds of the videos by local path; others last an hour.</summary>
        public Dictionary<string, int> VideoDurations = new Dictionary<string, int>();

        /// <summary>Every launch, in order: "path|begin|end" or "menu|path".</summary>
        public List<string> Launches = new List<string>();

        /// <summary>The path playing now, null when the player is idle.</summary>
        public string PlayingPath { get; private set; }

        public bool IsPlaying;

        public List<string> OpenedUrls = new List<string>();

        private readonly Dictionary<string, string> _bookmarks = new Dictionary<string, string>();
        private bool _videoCanceled;
        private int _playingStart;
        private int _playingEnd;

        /// <summary>
        /// Answers "Mounted|localFolder" for a known share with its account, else the failure's name.
        /// </summary>
        public string Mount(string path, string host, string userName, string cryptedPassword)
        {
            var parts = (path ?? string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || host == null || !string.Equals(parts[0], host, StringComparison.OrdinalIgnoreCase))
                return "Failed";
            var shares = NetworkShares.Where(s => string.Equals(s.Host, host, StringComparison.OrdinalIgnoreCase)).ToList();
            if (shares.Count == 0)
                return "BadHostName";
            var share = shares.FirstOrDefault(s => string.Equals(s.Name, parts[1], StringComparison.OrdinalIgnoreCase));
            if (share == null)
                return "BadSharedFolder";
            // The account must be the share's own: a share of "guest" refuses an empty user name.
            bool guest = share.UserName == null || share.UserName == "guest";
            if (userName != share.UserName || (!guest && cryptedPassword != share.CryptedPassword))
                return "BadCredentials";
            var local = Path.Combine(new[] { share.LocalFolder }.Concat(parts.Skip(2)).ToArray());
            if (!Directory.Exists(local))
                return "Failed";
            Mounts[path] = local;
            return "Mounted|" + local;
        }

        public string PlayVideoWithTimers(string path, int beginInSeconds, int endInSeconds, bool keepBookmark)
        {
            bool isUrl = path != null && (path.StartsWith("http://") || path.StartsWith("https://"));
            if (path == null || (!isUrl && !File.Exists(path) && !Directory.Exists(path)))
                return "Failed";
            Launches.Add(path + "|" + beginInSeconds + "|" + endInSeconds);
            Start(path, beginInSeconds, endInSeconds);
            return "Success";
        }

        public string LaunchBlurayMenu(string path, bool isIso)
        {
            if (!BlurayMenu || path == null || (isIso ? !File.Exists(path) : !Directory.Exists(path)))
                return "Failed";
            Launches.Add("menu|" + path);
            Start(path, 0, 0);
            return "Success";
        }

        /// <summary>
        /// The user stops the video at that position: it counts as canceled and is bookmarked there.
        /// </summary>
        public void StopVideo(int positionInSeconds)
        {
            End(positionInSeconds, true);
        }

        /// <summary>
        /// The video plays to its end (or to its end timer).
        /// </summary>
        public void FinishVideo()
        {
            End(_playingEnd > 0 ? _playingEnd : Duration(PlayingPath), false);
        }

        public bool IsVideoCanceled()
        {
            return _videoCanceled;
        }

        public bool IsBookmarkAvailable()
        {
            return Bookmarks;
        }

        public string GetBookmark(string videoMountPath)
        {
            string bookmark;
            return videoMountPath != null && _bookmarks.TryGetValue(videoMountPath, out bookmark) ? bookmark : string.Empty;
        }

        public string GetBookmarkValues(string videoMountPath)
        {
            return GetBookmark(videoMountPath);
        }

        public void SetIsPlaying(bool isPlaying)
        {
            IsPlaying = isPlaying;
        }

        public void GotoUrlWithDefaultAndroidApp(string url)
        {
            OpenedUrls.Add(url);
        }

        private void Start(string path, int begin, int end)
        {
            PlayingPath = path;
            _playingStart = begin;
            _playingEnd = end;
            _videoCanceled = false;
            IsPlaying = true;
            EngineHost.SendApplicationPause(true);
        }

        private void End(int position, bool canceled)
        {
            if (PlayingPath == null)
                return;
            _bookmarks[PlayingPath] = position + "|" + Duration(PlayingPath);
            _videoCanceled = canceled;
            PlayingPath = null;
            EngineHost.SendApplicationPause(false);
        }

        private int Duration(string path)
        {
            int duration;
            return path != null && VideoDurations.TryGetValue(path, out duration) ? duration : 3600;
        }
    }
}

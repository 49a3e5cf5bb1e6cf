using System;
using System.Collections;
using System.Linq;
using YoutubeExtractor;

namespace Assets.Scripts.Business.Youtube.YoutubeExtractor
{
    /// <summary>
    /// Reads the playable address of a video from the video site's watch page.
    /// </summary>
    public static class YoutubeExtractorHelper
    {
        private const string SiteAddress = "https://www.youtube.com/";

        private static string _siteUrl = SiteAddress;

        /// <summary>
        /// Takes the video site's address from the configuration, on the main thread, before an
        /// extraction runs on a worker thread.
        /// </summary>
        public static IEnumerator Init()
        {
            _siteUrl = ValvatroBusiness.Instance.Configuration.VideoSiteUrl;
            yield break;
        }

        /// <summary>
        /// The address of the watch page's highest stream, or null when the page offers none.
        /// </summary>
        public static string GetDownloadUrl(string uri)
        {
            if (uri.StartsWith(SiteAddress, StringComparison.OrdinalIgnoreCase))
                uri = _siteUrl.TrimEnd('/') + "/" + uri.Substring(SiteAddress.Length);
            try
            {
                return DownloadUrlResolver.GetDownloadUrls(uri)
                    .Where(k => !string.IsNullOrEmpty(k.DownloadUrl))
                    .OrderByDescending(k => k.Resolution)
                    .Select(k => k.DownloadUrl)
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("Video address extraction failed: " + e.Message);
                return null;
            }
        }
    }
}

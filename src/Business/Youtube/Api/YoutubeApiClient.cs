using System;
using System.Collections;
using Assets.Scripts.Business.Youtube.Api.Results;
using Assets.Scripts.Helpers;
using JsonFx.Json;

namespace Assets.Scripts.Business.Youtube.Api
{
    /// <summary>
    /// Client of the video site's search API, at the configuration's VideoSiteUrl.
    /// </summary>
    public static class YoutubeApiClient
    {
        private const int TimeoutInMilliseconds = 20000;

        /// <summary>
        /// Searches videos of a topic matching the search string, at most maxResults of them. The
        /// call runs off the main thread; onResult receives null when it fails.
        /// </summary>
        public static IEnumerator SearchRequest(string searchString, string topicId, int maxResults, Action<YoutubeSearchResult> onResult)
        {
            var url = ValvatroBusiness.Instance.Configuration.VideoSiteUrl.TrimEnd('/') +
                      "/search?part=snippet&type=video&maxResults=" + maxResults +
                      "&topicId=" + Uri.EscapeDataString(topicId ?? string.Empty) +
                      "&q=" + Uri.EscapeDataString(searchString ?? string.Empty);

            YoutubeSearchResult result = null;
            var method = new ThreadedMethod(() =>
            {
                try
                {
                    result = JsonReader.Deserialize<YoutubeSearchResult>(
                        new WebRequestHelper().GetStringUtf8(url, timeOut: TimeoutInMilliseconds));
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Video search failed: {ex.Message}");
                }
            });
            yield return method.WaitThreadOver();

            onResult?.Invoke(result);
        }
    }
}

using System;
using System.Collections;
using System.Text;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using Valvatro.Api.Common;
using Valvatro.Api.Common.Results;

namespace Assets.Scripts.Business
{
    public static class ValvatroClient
    {
        public static IEnumerator GetFolderRequest(string path, string user, string host, string workgroup, string cryptedPassword, Action<FoldersResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator GetMedia(Guid mediaId, Action<MediaResult> onResult)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The title of the media in that culture, from the media server; null when the server
        /// cannot be reached.
        /// </summary>
        public static IEnumerator GetTitleByItemId(Guid authKey, Guid mediaId, string cultureName, Action<TitleByItemIdResult> onResult)
        {
            TitleByItemIdResult result = null;
            var request = new ThreadedMethod(() =>
            {
                var json = new WebRequestHelper().GetStringUtf8(MediaServerUrl($"TitleByItemId?mediaId={mediaId}&culture={Uri.EscapeDataString(cultureName)}"));
                result = JsonReader.Deserialize<TitleByItemIdResult>(json);
            });
            yield return request.WaitThreadOver();
            onResult?.Invoke(result);
        }

        public static IEnumerator SaveSettings(Action<ErrorCodeResult> onResult)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shares with the media server what was learnt about the bonus videos of the media.
        /// </summary>
        public static IEnumerator SaveYoutubeSearch(Guid authKey, Guid mediaId, YoutubeVideoStatus[] statuses, Action<SaveYoutubeSearchResult> onResult)
        {
            SaveYoutubeSearchResult result = null;
            var request = new ThreadedMethod(() =>
            {
                var body = Encoding.UTF8.GetBytes(JsonWriter.Serialize(statuses));
                var json = new WebRequestHelper().GetStringUtf8(MediaServerUrl($"SaveYoutubeSearch?mediaId={mediaId}"), body: body);
                result = JsonReader.Deserialize<SaveYoutubeSearchResult>(json);
            });
            yield return request.WaitThreadOver();
            onResult?.Invoke(result);
        }

        public static IEnumerator UpdateBookmarkPosition(int bookmarkInSeconds, Guid mediaId, Action<UpdateBookmarkPositionResult> onResult)
        {
            throw new NotImplementedException();
        }

        private static string MediaServerUrl(string route)
        {
            var business = ValvatroBusiness.Instance;
            return $"http://{business.Configuration.Ip}:{business.Configuration.Port}/{route}&authKey={business.AuthKey}";
        }

        /// <summary>
        /// The bonus video statuses that the players shared for the media in that language.
        /// </summary>
        public static IEnumerator YoutubeStartSearchRequest(Guid authKey, Guid mediaId, string language, Action<YoutubeStartSearchResult> onResult)
        {
            YoutubeStartSearchResult result = null;
            var request = new ThreadedMethod(() =>
            {
                var json = new WebRequestHelper().GetStringUtf8(MediaServerUrl($"YoutubeStartSearch?mediaId={mediaId}&language={Uri.EscapeDataString(language)}"));
                result = JsonReader.Deserialize<YoutubeStartSearchResult>(json);
            });
            yield return request.WaitThreadOver();
            onResult?.Invoke(result);
        }
    }
}

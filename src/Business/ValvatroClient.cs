using System;
using System.Collections;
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

        /// <summary>
        /// The media of that id, from the media server; null when the server cannot be reached.
        /// </summary>
        public static IEnumerator GetMedia(Guid mediaId, Action<MediaResult> onResult)
        {
            MediaResult result = null;
            var request = new ThreadedMethod(() =>
            {
                var json = new WebRequestHelper().GetStringUtf8(MediaServerUrl($"Media?mediaId={mediaId}"));
                result = JsonReader.Deserialize<MediaResult>(json);
            });
            yield return request.WaitThreadOver();
            onResult?.Invoke(result);
        }

        public static IEnumerator GetTitleByItemId(Guid authKey, Guid mediaId, string cultureName, Action<TitleByItemIdResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator SaveSettings(Action<ErrorCodeResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator SaveYoutubeSearch(Guid authKey, Guid mediaId, YoutubeVideoStatus[] statuses, Action<SaveYoutubeSearchResult> onResult)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stores on the media server the position to resume the media from.
        /// </summary>
        public static IEnumerator UpdateBookmarkPosition(int bookmarkInSeconds, Guid mediaId, Action<UpdateBookmarkPositionResult> onResult)
        {
            UpdateBookmarkPositionResult result = null;
            var request = new ThreadedMethod(() =>
            {
                var json = new WebRequestHelper().GetStringUtf8(MediaServerUrl($"UpdateBookmarkPosition?mediaId={mediaId}&position={bookmarkInSeconds}"), body: new byte[0]);
                result = JsonReader.Deserialize<UpdateBookmarkPositionResult>(json);
            });
            yield return request.WaitThreadOver();
            onResult?.Invoke(result);
        }

        private static string MediaServerUrl(string route)
        {
            var business = ValvatroBusiness.Instance;
            return $"http://{business.Configuration.Ip}:{business.Configuration.Port}/{route}&authKey={business.AuthKey}";
        }

        public static IEnumerator YoutubeStartSearchRequest(Guid authKey, Guid mediaId, string language, Action<YoutubeStartSearchResult> onResult)
        {
            throw new NotImplementedException();
        }
    }
}

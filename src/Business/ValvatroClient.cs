using System;
using System.Collections;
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

        public static IEnumerator UpdateBookmarkPosition(int bookmarkInSeconds, Guid mediaId, Action<UpdateBookmarkPositionResult> onResult)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator YoutubeStartSearchRequest(Guid authKey, Guid mediaId, string language, Action<YoutubeStartSearchResult> onResult)
        {
            throw new NotImplementedException();
        }
    }
}

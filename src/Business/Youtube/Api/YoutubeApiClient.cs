using System;
using System.Collections;
using Assets.Scripts.Business.Youtube.Api.Results;

namespace Assets.Scripts.Business.Youtube.Api
{
    public static class YoutubeApiClient
    {
        public static IEnumerator SearchRequest(string searchString, string topicId, int maxResults, Action<YoutubeSearchResult> onResult)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Collections;

namespace Assets.Scripts.Business.Youtube.YoutubeExtractor
{
    public static class YoutubeExtractorHelper
    {
        public static string GetDownloadUrl(string uri)
        {
            throw new NotImplementedException();
        }

        public static IEnumerator Init()
        {
            throw new NotImplementedException();
        }
    }
}

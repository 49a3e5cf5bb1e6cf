using System.Collections.Generic;

namespace Assets.Scripts.Business.Youtube.Api.Results
{
    /// <summary>
    /// Answer of the video site's search API (lower-case names as in its JSON).
    /// </summary>
    public class YoutubeSearchResult
    {
        public List<Item> items { get; set; }
    }
}

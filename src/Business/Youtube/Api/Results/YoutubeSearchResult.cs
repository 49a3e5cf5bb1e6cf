using System.Collections.Generic;

namespace Assets.Scripts.Business.Youtube.Api.Results
{
    public class YoutubeSearchResult
    {
        public List<Item> items { get; set; }
    }
}

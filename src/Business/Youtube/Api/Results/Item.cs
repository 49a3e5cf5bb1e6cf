/*
 * One search result item; the lowercase names mirror the JSON fields of a YouTube API response.
 */
namespace Assets.Scripts.Business.Youtube.Api.Results
{
    public class Item
    {
        public ItemId id { get; set; }

        public Snippet snippet { get; set; }
    }
}

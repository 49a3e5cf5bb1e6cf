/*
 * Snippet of a result item: its title and thumbnails.
 */
namespace Assets.Scripts.Business.Youtube.Api.Results
{
    public class Snippet
    {
        public Thumbnails thumbnails { get; set; }

        public string title { get; set; }
    }
}

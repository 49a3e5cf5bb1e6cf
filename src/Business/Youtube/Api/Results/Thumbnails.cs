/*
 * Thumbnail set of a snippet; only the high-quality one is read.
 */
namespace Assets.Scripts.Business.Youtube.Api.Results
{
    public class Thumbnails
    {
        public Thumbnail high { get; set; }
    }
}

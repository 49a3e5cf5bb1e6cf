/*
 * A thumbnail image, given by its URL.
 */
namespace Assets.Scripts.Business.Youtube.Api.Results
{
    public class Thumbnail
    {
        public string url { get; set; }
    }
}

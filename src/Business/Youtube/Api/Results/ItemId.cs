/*
 * Id part of a result item, holding the video id.
 */
namespace Assets.Scripts.Business.Youtube.Api.Results
{
    public class ItemId
    {
        public string videoId { get; set; }
    }
}

/*
 * A result with an error code and an array of YoutubeVideoStatus that is null until set.
 */
namespace Valvatro.Api.Common.Results
{
    public class YoutubeStartSearchResult
    {
        public ErrorCode ErrorCode { get; set; }

        public YoutubeVideoStatus[] Status { get; set; }
    }
}

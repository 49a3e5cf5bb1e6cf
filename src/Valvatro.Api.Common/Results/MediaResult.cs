/*
 * A result with an error code and one Media that is null until set.
 */
namespace Valvatro.Api.Common.Results
{
    public class MediaResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Media MediaInfo { get; set; }
    }
}

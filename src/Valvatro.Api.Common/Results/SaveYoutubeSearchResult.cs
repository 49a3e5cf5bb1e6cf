/*
 * A result that carries only an ErrorCode.
 */
namespace Valvatro.Api.Common.Results
{
    public class SaveYoutubeSearchResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

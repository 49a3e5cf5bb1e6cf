/*
 * Result of a start-video request, holding only its error code.
 */
namespace Assets.Scripts.API
{
    public class StartVideoExResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

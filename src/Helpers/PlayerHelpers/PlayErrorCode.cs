/*
 * Play outcomes; Success equals None (1), VideoCanceled follows as 2, and Failed is the default
 * value.
 */
namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public enum PlayErrorCode
    {
        Failed,

        None,

        Success = None,

        VideoCanceled,

        VideoCanceledTooEarly,
    }
}

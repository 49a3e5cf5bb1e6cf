namespace Assets.Scripts.Helpers.PlayerHelpers
{
    public enum PlayErrorCode
    {
        Failed,

        None,

        Success,

        VideoCanceled,

        VideoCanceledTooEarly,
    }
}

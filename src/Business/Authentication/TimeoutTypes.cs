namespace Assets.Scripts.Business.Authentication
{
    /// <summary>
    /// Why a call to the cloud got no answer: the player has no network, or the cloud is out of reach.
    /// </summary>
    public enum TimeoutTypes
    {
        NoInternet,

        NoCloud,
    }
}

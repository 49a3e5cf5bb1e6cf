namespace Assets.Scripts.Business.Authentication
{
    public enum TimeoutTypes
    {
        NoInternet,
    }
}

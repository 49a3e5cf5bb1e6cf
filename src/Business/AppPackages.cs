namespace Assets.Scripts.Business
{
    public static class AppPackages
    {
        public const string Service = "Service";
    }
}

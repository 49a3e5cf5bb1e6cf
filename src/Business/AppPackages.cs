namespace Assets.Scripts.Business
{
    /// <summary>
    /// Android package names of the maker's applications.
    /// </summary>
    public static class AppPackages
    {
        public const string Application = "com.brimemex.valvatro";

        public const string Service = "com.brimemex.valvatro.service";
    }
}

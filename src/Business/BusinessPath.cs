namespace Assets.Scripts.Business
{
    public static class BusinessPath
    {
        public static string ValvatroPersistentDataPath { get; set; }
    }
}

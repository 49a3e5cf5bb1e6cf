namespace Assets.Scripts.Helpers
{
    public static class ApplicationHelper
    {
        public static bool IsRunningInEditor { get; set; }
    }
}

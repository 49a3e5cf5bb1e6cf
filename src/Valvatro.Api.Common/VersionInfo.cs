namespace Valvatro.Api.Common
{
    public class VersionInfo
    {
        public string Version { get; set; }
    }
}

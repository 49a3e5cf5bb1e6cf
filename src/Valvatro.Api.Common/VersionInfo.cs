namespace Valvatro.Api.Common
{
    /// <summary>
    /// A version published on the update channel.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }

        public VersionChannel Channel { get; set; }
    }
}

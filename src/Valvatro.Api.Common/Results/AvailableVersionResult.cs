namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// The versions of a package published on the update channel, each with its channel.
    /// </summary>
    public class AvailableVersionResult
    {
        public VersionInfo[] Versions { get; set; }
    }
}

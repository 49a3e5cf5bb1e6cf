namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// Answer of the cloud to a device licence request: the licence when ErrorCode is None.
    /// </summary>
    public class DeviceLicenceResult : ErrorCodeResult
    {
        public DeviceLicence Licence { get; set; }
    }
}

namespace Valvatro.Api.Common.Results
{
    public class DeviceLicenceResult
    {
        public ErrorCode ErrorCode { get; set; }

        public DeviceLicence Licence { get; set; }
    }
}

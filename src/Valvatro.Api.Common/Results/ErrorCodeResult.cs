namespace Valvatro.Api.Common.Results
{
    public class ErrorCodeResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

namespace Valvatro.Api.Common.Results
{
    public class ValidationCodeResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

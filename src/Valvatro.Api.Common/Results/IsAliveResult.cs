namespace Valvatro.Api.Common.Results
{
    public class IsAliveResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

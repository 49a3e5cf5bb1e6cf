namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// An answer of the cloud that carries only its error code (None when the call succeeded).
    /// The other answers that carry an error code derive from it.
    /// </summary>
    public class ErrorCodeResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

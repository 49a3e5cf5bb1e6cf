namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// Answer of the cloud's alive check.
    /// </summary>
    public class IsAliveResult : ErrorCodeResult
    {
    }
}

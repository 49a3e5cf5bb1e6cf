namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// Answer of the cloud to a validation code sent for an account.
    /// </summary>
    public class ValidationCodeResult : ErrorCodeResult
    {
    }
}

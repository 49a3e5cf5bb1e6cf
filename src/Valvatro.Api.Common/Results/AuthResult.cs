using System;

namespace Valvatro.Api.Common.Results
{
    /// <summary>
    /// Answer of the cloud to a sign-in: the user's key when ErrorCode is None.
    /// </summary>
    public class AuthResult : ErrorCodeResult
    {
        public Guid Key { get; set; }
    }
}

using System;

namespace Valvatro.Api.Common.Results
{
    public class AuthResult
    {
        public ErrorCode ErrorCode { get; set; }

        public Guid Key { get; set; }
    }
}

using System;

namespace Valvatro.Api.Common
{
    public class DeviceLicence
    {
        public string Email { get; set; }

        public string Token { get; set; }

        public Guid UserId { get; set; }
    }
}

using System;

namespace Valvatro.Api.Common
{
    /// <summary>
    /// The licence that the cloud grants a device: the account, the token it was activated with,
    /// the device it is bound to and its end.
    /// </summary>
    public class DeviceLicence
    {
        public string Email { get; set; }

        public string Token { get; set; }

        public Guid UserId { get; set; }

        public string DeviceId { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}

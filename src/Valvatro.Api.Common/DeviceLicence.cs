using System;

namespace Valvatro.Api.Common
{
    /// <summary>
    /// The licence that the cloud grants a device: the account, the token it was activated with,
    /// the device it is bound to, its end, and the cloud's signature over all of them.
    /// </summary>
    public class DeviceLicence
    {
        public string Email { get; set; }

        public string Token { get; set; }

        public Guid UserId { get; set; }

        public string DeviceId { get; set; }

        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Base64 RSA-SHA256 signature by the cloud of "UserId|Email|Token|DeviceId|ExpirationDate (round-trip format)".
        /// </summary>
        public string Signature { get; set; }
    }
}

// Stand-in for the maker's cloud: its licence routes (sign-in, validation code, device licence, token
// activation). This cloud grants no licence: each request gets the refusal that its content and the
// cloud's data (accounts, tokens sold, failed attempts) call for.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Servers
{
    public partial class CloudServer
    {
        /// <summary>
        /// Failed attempts after which an account (validation codes) or a token (activations) is blocked.
        /// </summary>
        public const int MaxAttempts = 3;

        /// <summary>
        /// The accounts: e-mail and password. No pairing of an account is ever completed.
        /// </summary>
        public readonly Dictionary<string, string> Accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The tokens sold: token and the id of the device it was activated on (null while unused).
        /// </summary>
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();

        private readonly Dictionary<string, int> _failedAttempts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        private class LicenceRequest
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string Code { get; set; }
            public Guid AuthKey { get; set; }
            public string DeviceId { get; set; }
            public string Token { get; set; }
        }

        partial void RegisterLicenceRoutes(LoopbackServer server, string prefix)
        {
            server.Register(prefix + "/Auth", r => Answer(r, Auth));
            server.Register(prefix + "/ValidationCode", r => Answer(r, ValidationCode));
            server.Register(prefix + "/DeviceLicence", r => Answer(r, DeviceLicence));
            server.Register(prefix + "/ActivateToken", r => Answer(r, ActivateToken));
        }

        private Reply Answer(Request request, Func<LicenceRequest, string> route)
        {
            if (!Available)
            {
                return Unavailable();
            }
            LicenceRequest body;
            try
            {
                body = JsonSerializer.Deserialize<LicenceRequest>(request.BodyText, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (JsonException)
            {
                return Reply.Text("{\"ErrorCode\":\"Error\"}", "application/json", 400);
            }
            string errorCode;
            lock (_failedAttempts)
            {
                errorCode = route(body ?? new LicenceRequest());
            }
            return Reply.Text(JsonSerializer.Serialize(new { ErrorCode = errorCode }));
        }

        private bool Blocked(string key)
        {
            int count;
            return _failedAttempts.TryGetValue(key, out count) && count >= MaxAttempts;
        }

        /// <summary>
        /// Counts one more failure for the key; true once the key is blocked.
        /// </summary>
        private bool Fail(string key)
        {
            int count;
            _failedAttempts.TryGetValue(key, out count);
            _failedAttempts[key] = count + 1;
            return count + 1 >= MaxAttempts;
        }

        /// <summary>
        /// Right credentials only lead to the pairing step (a validation code sent by mail).
        /// </summary>
        private string Auth(LicenceRequest request)
        {
            string password;
            if (string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Password))
            {
                return "NoNullValues";
            }
            if (Blocked(request.Email))
            {
                return "TokenUsedTooMuch";
            }
            if (!Accounts.TryGetValue(request.Email, out password) || password != request.Password)
            {
                return "BadCredentials";
            }
            return "ValidationCodeRequired";
        }

        /// <summary>
        /// No code sent to the account's mail ever reaches the player: every code is a failed attempt.
        /// </summary>
        private string ValidationCode(LicenceRequest request)
        {
            if (string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Code))
            {
                return "NoNullValues";
            }
            if (!Accounts.ContainsKey(request.Email))
            {
                return "NotFound";
            }
            return Fail(request.Email) ? "TokenUsedTooMuch" : "BadCredentials";
        }

        /// <summary>
        /// A licence needs a user key that this cloud never issued (no sign-in completes).
        /// </summary>
        private string DeviceLicence(LicenceRequest request)
        {
            string device;
            if (string.IsNullOrEmpty(request.DeviceId))
            {
                return "NoNullValues";
            }
            if (!string.IsNullOrEmpty(request.Token))
            {
                if (!Tokens.TryGetValue(request.Token, out device) || device == null)
                {
                    return "NotFound";
                }
                if (device != request.DeviceId)
                {
                    return "TokenAlreadyUsed";
                }
            }
            return "BadCredentials";
        }

        /// <summary>
        /// Checks the token and the device, then refuses the user key (never issued by this cloud).
        /// </summary>
        private string ActivateToken(LicenceRequest request)
        {
            string device;
            if (string.IsNullOrEmpty(request.Token) || string.IsNullOrEmpty(request.DeviceId))
            {
                return "NoNullValues";
            }
            if (Blocked(request.Token))
            {
                return "TokenUsedTooMuch";
            }
            if (!Tokens.TryGetValue(request.Token, out device))
            {
                Fail(request.Token);
                return "NotFound";
            }
            if (device != null && device != request.DeviceId)
            {
                return "TokenAlreadyUsed";
            }
            foreach (KeyValuePair<string, string> token in Tokens)
            {
                if (token.Value == request.DeviceId && token.Key != request.Token)
                {
                    return "DeviceAlreadyUsed";
                }
            }
            return "BadCredentials";
        }
    }
}

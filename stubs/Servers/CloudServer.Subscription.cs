// Stand-in for the maker's cloud, billing part: the subscription of a device. Nothing is ever paid
// here: each device is in its trial, which ends a set number of days after the device first asked.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Servers
{
    public partial class CloudServer
    {
        public const int TrialDays = 30;

        private readonly Dictionary<string, DateTime> _trialStarts = new Dictionary<string, DateTime>();

        /// <summary>
        /// POST {DeviceId}: an unpaid trial and its end.
        /// </summary>
        private Reply Subscription(Request request)
        {
            string deviceId = null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(request.BodyText))
                {
                    deviceId = Read(doc.RootElement, "DeviceId");
                }
            }
            catch (JsonException)
            {
            }
            if (string.IsNullOrEmpty(deviceId))
            {
                return Reply.Text("{\"ErrorCode\":\"NoNullValues\"}");
            }
            DateTime start;
            lock (_trialStarts)
            {
                if (!_trialStarts.TryGetValue(deviceId, out start))
                {
                    start = _trialStarts[deviceId] = DateTime.UtcNow;
                }
            }
            return Reply.Text(JsonSerializer.Serialize(new { ErrorCode = "NoError", IsPaid = false, IsTrial = true, TrialEndDate = start.AddDays(TrialDays) }));
        }
    }
}

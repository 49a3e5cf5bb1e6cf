/*
 * Subscription state: an error code, paid and trial flags, and a trial end date that is
 * DateTime.MinValue while unset.
 */
using System;

namespace Valvatro.Api.Common.Results
{
    public class SubscriptionResult
    {
        public ErrorCode ErrorCode { get; set; }

        public bool IsPaid { get; set; }

        public bool IsTrial { get; set; }

        public DateTime TrialEndDate { get; set; }
    }
}

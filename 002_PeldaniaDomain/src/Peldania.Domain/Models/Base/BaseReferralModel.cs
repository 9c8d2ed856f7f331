/*
 * Ties a referral code and a points value to a racer, an event id and an order id. ReferralCode
 * and Racer have no initializer, so they stay null until set.
 */
using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.Referrals;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseReferralModel
    {
        [JsonPropertyName("referralCode")]
        public ReferralCodeModel ReferralCode { get; set; }

        [JsonPropertyName("referralPoints")]
        public int ReferralPoints { get; set; }

        [JsonPropertyName("racer")]
        public EventRaceRacersModel Racer { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        [JsonPropertyName("orderId")]
        public int OrderId { get; set; }
    }
}

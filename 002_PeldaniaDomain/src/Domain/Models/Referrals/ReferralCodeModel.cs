/*
 * Referral code shapes: a code with its owning racer, event, event day and the referrals made with
 * it, plus a grouped variant.
 */
using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.Race;
using PeldaNia.Domain.Models.Referrals;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralCodeModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("owner")]
        public EventRaceRacersModel Owner { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        [JsonPropertyName("eventDayId")]
        public int EventDayId { get; set; }

        /// <summary>
        /// Starts as an empty list, so a code with no referrals has an empty list rather than null
        /// unless it is reassigned.
        /// </summary>
        [JsonPropertyName("referrals")]
        public List<ReferralModel> Referrals { get; set; } = new List<ReferralModel>();
    }

    /// <summary>
    /// Same fields as ReferralCodeModel but without EventDayId, so it ties a code to an event only.
    /// </summary>
    public class ReferralCodeGroupedModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("owner")]
        public EventRaceRacersModel Owner { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        [JsonPropertyName("referrals")]
        public List<ReferralModel> Referrals { get; set; } = new List<ReferralModel>();
    }
}

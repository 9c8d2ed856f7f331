/*
 * Per-participant result under camelCase JSON names: a key, a referral code, and a racer id and a
 * bib that may each be null.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Registration
{
    public class RegistrationSummaryModel
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("referralCode")]
        public string ReferralCode { get; set; }

        [JsonPropertyName("racerId")]
        public int? RacerId { get; set; }

        [JsonPropertyName("bib")]
        public int? Bib { get; set; }
    }
}

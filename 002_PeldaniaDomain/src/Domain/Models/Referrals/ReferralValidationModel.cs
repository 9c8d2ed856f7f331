/*
 * Request shape for checking a referral code against one event and one day, with camelCase JSON
 * names.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralValidationModel
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        [JsonPropertyName("dayId")]
        public int DayId { get; set; }
    }
}

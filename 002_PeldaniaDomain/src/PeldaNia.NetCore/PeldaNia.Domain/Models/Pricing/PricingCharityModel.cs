/*
 * Holds one charity's share of a priced donation: the charity's id and name, the text for whom the
 * gift is made, and the donation and fee amounts as decimals. Each property has a fixed camelCase
 * JSON name.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingCharityModel
    {
        [JsonPropertyName("charityId")]
        public int CharityId { get; set; }
        [JsonPropertyName("charityName")]
        public string CharityName { get; set; }
        [JsonPropertyName("onBehalfOf")]
        public string OnBehalfOf { get; set; }
        [JsonPropertyName("donationAmount")]
        public decimal DonationAmount { get; set; }
        [JsonPropertyName("feeAmount")]
        public decimal FeeAmount { get; set; }
    }
}

/*
 * Groups charity donations under a key, carrying overall donation and fee totals next to the
 * per-charity entries.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingDonationModel
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }
        [JsonPropertyName("totalDonationAmount")]
        public decimal TotalDonationAmount { get; set; }
        [JsonPropertyName("totalFeeAmount")]
        public decimal TotalFeeAmount { get; set; }
        /// <summary>
        /// Starts as an empty list, so when the JSON leaves out "charities" the list is empty
        /// rather than null.
        /// </summary>
        [JsonPropertyName("charities")]
        public List<PricingCharityModel> Charities { get; set; } = new List<PricingCharityModel>();
    }
}

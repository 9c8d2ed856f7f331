/*
 * Holds donation settings: an on/off switch, a kiosk flag and a decimal fee percentage.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Donations
{
    public class DonationsConfigModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        
        [JsonPropertyName("enableDonations")]
        public bool EnableDonations { get; set; }
        
        [JsonPropertyName("isKiosk")]
        public bool IsKiosk { get; set; }
        
        [JsonPropertyName("donationsFeePercent")]
        public decimal DonationsFeePercent { get; set; }
    }
}

/*
 * Configures a charity dropdown from JSON: whether it shows, whether an answer is required, which
 * campaign's charities it lists, and its label and sub text. Flags default to false and strings to
 * null when omitted.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.GoFundraise
{
    public class GoFundraiseConfigModel
    {
        [JsonPropertyName("enableGoFundraiseDropdown")]
        public bool EnableGoFundraiseDropdown { get; set; }

        [JsonPropertyName("isDropdownRequired")]
        public bool IsDropdownRequired { get; set; }

        /// <summary>
        /// GoFundraise campaign whose charities the dropdown lists
        /// </summary>
        [JsonPropertyName("eventCampaignId")]
        public string EventCampaignId { get; set; }

        [JsonPropertyName("label")]
        public string Label { get; set; }

        [JsonPropertyName("subText")]
        public string SubText { get; set; }
    }
}

/*
 * Describes one selectable option of an add-on, with its display order, an optional price
 * override, and integer counts of available and purchased units.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class AddonOptions
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("displayOrder")]
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Null leaves the override unset, which is distinct from an override of 0.
        /// </summary>
        [JsonPropertyName("priceOverride")]
        public decimal? PriceOverride { get; set; }
        [JsonPropertyName("optionName")]
        public string OptionName { get; set; }
        [JsonPropertyName("optionAvailable")]
        public int OptionAvailable { get; set; }
        [JsonPropertyName("optionPurchased")]
        public int OptionPurchased { get; set; }
    }
}

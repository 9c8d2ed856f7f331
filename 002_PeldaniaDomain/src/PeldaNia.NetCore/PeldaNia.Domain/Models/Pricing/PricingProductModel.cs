/*
 * One priced product as camelCase JSON: its id, its category, and its total, promo price and promo
 * savings amounts.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingProductModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("categoryId")]
        public int CategoryId { get; set; }
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonPropertyName("promoPrice")]
        public decimal PromoPrice { get; set; }
        [JsonPropertyName("promoSavings")]
        public decimal PromoSavings { get; set; }
    }
}

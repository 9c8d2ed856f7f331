/*
 * Prices one order for a given event and event day. It carries the total, the service fee and its
 * flat and percent parts, the subtotal before and after changes, donation and promo amounts, and
 * the order's deliverables with a product summary. It also holds the promo codes sent in and the
 * ones that validated. PricingModel collects these in its Orders list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.PromoCodes;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingOrderModel
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }
        [JsonPropertyName("eventId")]
        public int EventId { get; set; }
        [JsonPropertyName("eventDayId")]
        public int EventDayId { get; set; }
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonPropertyName("serviceFee")]
        public decimal ServiceFee { get; set; }
        /// <summary>
        /// FlatFeeAmount and PercentTotalAmount have no JsonPropertyName. System.Text.Json
        /// therefore writes them under their C# names, FlatFeeAmount and PercentTotalAmount, unless
        /// the serializer options set a naming policy.
        /// </summary>
        public decimal FlatFeeAmount { get; set; }
        public decimal PercentTotalAmount { get; set; }
        [JsonPropertyName("subTotal")]
        public decimal SubTotal { get; set; }
        [JsonPropertyName("originalTotal")]
        public decimal OriginalTotal { get; set; }
        [JsonPropertyName("donationTotal")]
        public decimal DonationTotal { get; set; }
        [JsonPropertyName("donationFeeAmount")]
        public decimal DonationFeeAmount { get; set; }
        [JsonPropertyName("promoSavings")]
        public decimal PromoSavings { get; set; }
        /// <summary>
        /// Nullable so that an order without a subscription adjustment shows null rather than zero.
        /// </summary>
        [JsonPropertyName("subscriptionAdjustedAmount")]
        public decimal? SubscriptionAdjustedAmount { get; set; }
        [JsonPropertyName("promoMessaging")]
        public string PromoMessaging { get; set; }
        [JsonPropertyName("promoDetails")]
        public string PromoDetails { get; set; }
        /// <summary>
        /// Deliverables carry prices per deliverable, while ProductSummary is a flat list of
        /// PricingProductModel that sits beside them.
        /// </summary>
        [JsonPropertyName("deliverables")]
        public List<PricingOrderDeliverableModel> Deliverables { get; set; } = new List<PricingOrderDeliverableModel>();
        [JsonPropertyName("productSummary")]
        public List<PricingProductModel> ProductSummary { get; set; } = new List<PricingProductModel>();
        [JsonPropertyName("promoCodes")]
        public List<string> PromoCodes { get; set; } = new List<string>();
        [JsonPropertyName("validPromoCodes")]
        public List<ValidPromoModel> ValidPromoCodes { get; set; } = new List<ValidPromoModel>();
    }
}

/*
 * Holds the top-level pricing result: overall totals and promo figures, one entry per order in
 * Orders, the promo codes sent in, the ones that validated, and the subscriptions on offer. The
 * totals here sit next to the per-order figures, but this class does not work them out. Each list
 * starts empty, so it is never null unless JSON sets it to null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.PromoCodes;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingModel
    {
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonPropertyName("subTotal")]
        public decimal SubTotal { get; set; }
        [JsonPropertyName("originalTotal")]
        public decimal OriginalTotal { get; set; }
        [JsonPropertyName("donationTotal")]
        public decimal DonationTotal { get; set; }
        /// <summary>
        /// Nullable, so "no subscription adjustment" can be told apart from an adjustment of zero.
        /// </summary>
        [JsonPropertyName("subscriptionAdjustedAmount")]
        public decimal? SubscriptionAdjustedAmount { get; set; }
        [JsonPropertyName("promoSavings")]
        public decimal PromoSavings { get; set; }
        [JsonPropertyName("promoMessaging")]
        public string PromoMessaging { get; set; }
        [JsonPropertyName("promoDetails")]
        public string PromoDetails { get; set; }
        [JsonPropertyName("orders")]
        public List<PricingOrderModel> Orders { get; set; } = new List<PricingOrderModel>();
        /// <summary>
        /// Raw code strings, kept apart from ValidPromoCodes, which holds full promo models.
        /// </summary>
        [JsonPropertyName("promoCodes")]
        public List<string> PromoCodes { get; set; } = new List<string>();
        [JsonPropertyName("validPromoCodes")]
        public List<ValidPromoModel> ValidPromoCodes { get; set; } = new List<ValidPromoModel>();
        [JsonPropertyName("availableSubscriptions")]
        public List<PricingSubscriptionModel> AvailableSubscriptions { get; set; } = new List<PricingSubscriptionModel>();
    }
}

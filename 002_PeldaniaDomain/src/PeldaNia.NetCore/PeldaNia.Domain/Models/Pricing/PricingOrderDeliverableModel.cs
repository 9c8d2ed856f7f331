/*
 * Prices one deliverable within an order under its own key: its total, promo amount and optional
 * subscription adjustment, plus its products, its donations and any subscription payment
 * schedules.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingOrderDeliverableModel
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonPropertyName("promoAmount")]
        public decimal PromoAmount { get; set; }
        /// <summary>
        /// Null means no subscription adjustment applies, which is not the same as zero.
        /// </summary>
        [JsonPropertyName("subscriptionAdjustedAmount")]
        public decimal? SubscriptionAdjustedAmount { get; set; }
        [JsonPropertyName("products")]
        public List<PricingProductModel> Products { get; set; } = new List<PricingProductModel>();
        /// <summary>
        /// Starts as a new empty donation model, so callers can read Donations.Charities without a
        /// null check unless JSON sets it to null.
        /// </summary>
        [JsonPropertyName("donations")]
        public PricingDonationModel Donations { get; set; } = new PricingDonationModel();
        [JsonPropertyName("subscriptionSchedules")]
        public List<PricingSubscriptionPaymentScheduleModel> SubscriptionSchedules { get; set; } = new List<PricingSubscriptionPaymentScheduleModel>();
    }
}

using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Pricing
{
    /// <summary>
    /// A subscription product's payment plan as JSON: the product id and a list of payments, each
    /// with an amount, a fee amount and a date. Payments starts empty.
    /// </summary>
    public class PricingSubscriptionPaymentScheduleModel
    {
        [JsonPropertyName("productId")]
        public int ProductId { get; set; }
        [JsonPropertyName("payments")]
        public List<PricingSubscriptionPaymentModel> Payments { get; set; } = new List<PricingSubscriptionPaymentModel>();
    }

    public class PricingSubscriptionPaymentModel
    {
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonPropertyName("totalFeeAmount")]
        public decimal TotalFeeAmount { get; set; }
        /// <summary>
        /// System.Text.Json reads a value with a Z suffix as DateTimeKind.Utc and one without an
        /// offset as Unspecified.
        /// </summary>
        [JsonPropertyName("paymentDateUtc")]
        public DateTime PaymentDateUtc { get; set; }
    }
}

/*
 * Describes a subscription offered during pricing. On top of the base subscription product fields
 * it adds a payment scheme, the product id, the least and most payments allowed, and a flag for
 * open-ended plans.
 */
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Subscription;
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingSubscriptionModel : BaseSubscriptionProductModel
    {
        [JsonPropertyName("paymentScheme")]
        public SubscriptionPaymentSchemeModel PaymentScheme { get; set; }
        [JsonPropertyName("productId")]
        public int ProductId { get; set; }
        [JsonPropertyName("minPayments")]
        public int MinPayments { get; set; }
        [JsonPropertyName("maxPayments")]
        public int MaxPayments { get; set; }
        [JsonPropertyName("isOpenEnded")]
        public bool IsOpenEnded { get; set; }
    }
}

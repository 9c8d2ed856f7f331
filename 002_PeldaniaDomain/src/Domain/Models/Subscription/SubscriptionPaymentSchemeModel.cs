/*
 * Subscription payment scheme: payment count limits, an initial percentage, a per-payment fee, a
 * per-interval amount and a cutoff buffer in days, plus a test for open-ended schemes.
 */
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Order;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Subscription
{
    public class SubscriptionPaymentSchemeModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("longDesc")]
        public string LongDesc { get; set; }

        [JsonPropertyName("maxPayments")]
        public int? MaxPayments { get; set; }

        [JsonPropertyName("minPayments")]
        public int? MinPayments { get; set; }

        [JsonPropertyName("initailPaymentPercentage")]
        public decimal? InitailPaymentPercentage { get; set; }

        [JsonPropertyName("feeAmountPerPayment")]
        public decimal? FeeAmountPerPayment { get; set; }

        [JsonPropertyName("paymentAmountPerInterval")]
        public decimal? PaymentAmountPerInterval { get; set; }

        [JsonPropertyName("cutoffBufferInDays")]
        public int CutoffBufferInDays { get; set; }
    }

    public static class SubscriptionSchemeExtensions
    {
        /// <summary>
        /// True only when MaxPayments is null and PaymentAmountPerInterval is above zero; a null
        /// amount compares as false. For example, a null max with 25 per interval gives true, a
        /// null max with a null amount gives false, and a max of 6 with 25 gives false. A null self
        /// throws NullReferenceException.
        /// </summary>
        public static bool IsOpenEnded(this SubscriptionPaymentSchemeModel self) =>
            self.MaxPayments == null && self.PaymentAmountPerInterval > 0M;
    }
}

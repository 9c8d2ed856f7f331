/*
 * Bundles an order with its racer and a payment method, each nullable and serialized as order,
 * racer and paymentMethod.
 */
using PeldaNia.Domain.Models.Racer;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Services.Interfaces;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Order
{
    public class RacerOrderDetailsModel
    {
        #region json block
        [JsonPropertyName("order")]
        public OrderModel? Order { get; set; }
        [JsonPropertyName("racer")]
        public RacerModel? Racer { get; set; }
        [JsonPropertyName("paymentMethod")]
        public TransactionPaymentMethodModel? PaymentMethod { get; set; }
        #endregion
    }
}

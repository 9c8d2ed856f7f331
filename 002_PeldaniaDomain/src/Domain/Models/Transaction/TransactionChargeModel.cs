/*
 * Extends the racer order details with a charge, its transaction and the payment method used.
 * TransactionId is nullable, and Id has no JSON name attribute, unlike the other added members.
 */
using PeldaNia.Domain.Models.Order;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Transaction;

public class TransactionChargeModel : RacerOrderDetailsModel {
  public int Id { get; set; }

  [JsonPropertyName("charge")]
  public OrderChargeModel Charge { get; set; }
  [JsonPropertyName("transaction")]
  public TransactionModel Transaction { get; set; }
  [JsonPropertyName("paymentMethod")]
  public TransactionPaymentMethodModel PaymentMethod { get; set; }

  public int? TransactionId { get; set; }

}

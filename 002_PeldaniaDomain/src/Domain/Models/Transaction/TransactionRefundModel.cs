/*
 * Extends the racer order details with a refund record, its event and the transaction it belongs
 * to, each under a camelCase JSON name.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Order;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Transaction;

public class TransactionRefundModel : RacerOrderDetailsModel {
  [JsonPropertyName("refund")]
  public OrderRefundModel Refund { get; set; }
  [JsonPropertyName("event")]
  public EventModel Event { get; set; }
  [JsonPropertyName("transaction")]
  public TransactionModel Transaction { get; set; }
}

/*
 * Carries an order for payment on top of the base transaction fields: a key, buyer email, promo
 * codes, description, payment token and the racer registrations it covers. AllowSaveCustomerInfo
 * defaults to true and RacerRagistrations to an empty list, while PromoCodes has no default and
 * may be null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.Transaction;

public class TransactionOrderModel : BaseTransactionModel {
  [JsonPropertyName("key")]
  public string Key { get; set; }
  [JsonPropertyName("email")]
  public string Email { get; set; }
  [JsonPropertyName("promoCodes")]
  public List<string> PromoCodes { get; set; }
  [JsonPropertyName("description")]
  public string Description { get; set; }
  [JsonPropertyName("token")]
  public string Token { get; set; }
  [JsonPropertyName("allowSaveCustomerInfo")]
  public bool AllowSaveCustomerInfo { get; set; } = true;
  [JsonPropertyName("racerRagistrations")]
  public List<RacerRegistrationModel> RacerRagistrations { get; set; } = new();
}

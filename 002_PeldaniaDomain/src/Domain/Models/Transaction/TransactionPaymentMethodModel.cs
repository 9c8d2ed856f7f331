/*
 * Keeps an external customer id and the last four card digits.
 */
namespace PeldaNia.Domain.Models.Transaction;

public class TransactionPaymentMethodModel  {
  public string ExtCustomerId { get; set; }
  public string CardLast4Digits { get; set; }
}

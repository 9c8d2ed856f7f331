/*
 * Wraps a single token string for transport between layers.
 */
namespace PeldaNia.Domain.Models.Transaction;

public class TransactionTokenModel  {
  public string Token { get; set; }
}

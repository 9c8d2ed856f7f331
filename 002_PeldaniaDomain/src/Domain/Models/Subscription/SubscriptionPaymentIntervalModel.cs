/*
 * Names one payment interval by id, with a short name and a long description.
 */
namespace PeldaNia.Domain.Models.Subscription;

public class SubscriptionPaymentIntervalModel {
  public int Id { get; set; }
  public string Name { get; set; }
  public string LongDesc { get; set; }
}

/*
 * Declares a type with no members of its own.
 */
namespace PeldaNia.Domain.Models.Subscription;

public class SubscriptionPaymentScheduleModel {
}

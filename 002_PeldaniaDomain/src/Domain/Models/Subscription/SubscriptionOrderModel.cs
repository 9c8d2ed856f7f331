/*
 * Holds one subscription order. Each related model appears twice, as a navigation object and as
 * its integer key (Event/EventId, Order/OrderId and so on). Payment progress is kept as counts and
 * decimal sums. PaymentSchedule starts as an empty list rather than null, and RecordStatusId is
 * nullable, unlike the other keys.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Order;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Subscription;

public class SubscriptionOrderModel {
  public int Id { get; set; }
  public EventModel Event { get; set; }
  public int EventId { get; set; }
  public EventDayModel EventDay { get; set; }
  public int EventDayId { get; set; }
  public int? TotalPayments { get; set; }
  public decimal? TotalAmount { get; set; }
  public int PaymentsToDate { get; set; }
  public decimal TotalPaidAmount { get; set; }
  public decimal TotalFeeAmount { get; set; }
  public OrderModel Order { get; set; }
  public int OrderId { get; set; }
  public SubscriptionPaymentIntervalModel PaymentInterval { get; set; }
  public int PaymentIntervalId { get; set; }
  public SubscriptionPaymentSchemeModel PaymentScheme { get; set; }
  public int PaymentSchemeId { get; set; }
  public SubscriptionProductModel Subscription { get; set; }
  public int SubscriptionId { get; set; }
  public bool IsCompleted { get; set; }
  public List<SubscriptionScheduleModel> PaymentSchedule { get; set; } = new();
  public Admin.RecordStatusModel RecordStatus { get; set; }
  public int? RecordStatusId { get; set; }

}

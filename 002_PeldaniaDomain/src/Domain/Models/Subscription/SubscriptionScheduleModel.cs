/*
 * One scheduled subscription payment: its event and day, the charge made, an error text, the
 * subscription order, and the UTC payment date and amount.
 */
using PeldaNia.Domain.Models.Order;
using System;

namespace PeldaNia.Domain.Models.Subscription
{
    public class SubscriptionScheduleModel
    {
        public int Id { get; set; }
        public Event.EventModel Event { get; set; }
        public EventDay.EventDayModel EventDay { get; set; }
        public OrderChargeModel Charge { get; set; }
        public string Error { get; set; }
        public SubscriptionOrderModel SubscriptionOrder { get; set; }
        public DateTime PaymentDateUtc { get; set; }
        public decimal PaymentAmount { get; set; }
    }
}

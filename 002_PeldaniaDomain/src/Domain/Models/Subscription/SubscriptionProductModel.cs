/*
 * A subscription product with its event, day, payment interval and scheme attached. Alongside it
 * is a link row that joins one subscription product to one ordinary product for an event and day,
 * with an IsDeleted flag.
 */
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Event;

namespace PeldaNia.Domain.Models.Subscription
{
    public class SubscriptionProductModel : BaseSubscriptionProductModel
    {
        public EventModel Event { get; set; }
        public EventDay.EventDayModel EventDay { get; set; }
        public SubscriptionPaymentIntervalModel PaymentInterval { get; set; }
        public SubscriptionPaymentSchemeModel PaymentScheme { get; set; }
    }

    public class SubscriptionProductProductModel
    {
        public int Id { get; set; }
        public EventModel Event { get; set; }
        public EventDay.EventDayModel EventDay { get; set; }
        public SubscriptionProductModel SubscriptionProduct { get; set; }
        public Order.ProductModel Product { get; set; }
        public bool IsDeleted { get; set; }
    }
}

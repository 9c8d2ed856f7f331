/*
 * Models what an order delivers: a deliverable tied to an event, day, user and racer, with its
 * products and donations. Each product line links back to its deliverable along with the event
 * product, store product and option, promo redemption and subscription order it references.
 */
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.PromoCodes;
using PeldaNia.Domain.Models.Subscription;
using PeldaNia.Domain.Models.User;
using System.Collections.Generic;

namespace PeldaNia.Domain.Models.Order
{
    public class OrderDeliverableModel
    {
        public int Id { get; set; }
        public int EventId { get; set; }
        public int DayId { get; set; }
        public decimal TotalAmount { get; set; }
        public UserModel? User { get; set; }
        public EventRaceRacersModel? Racer { get; set; }
        /// <summary>
        /// No initializer, so Products and Donations stay null on a new instance and must be
        /// assigned before items can be added.
        /// </summary>
        public List<OrderDeliverableProductModel> Products { get; set; }
        public List<DonationsModel> Donations { get; set; }
        public OrderModel? Order { get; set; }
        public RecordStatusModel? RecordStatus { get; set; }

        public OrderDeliverableModel()
        {
        }
    }

    public class OrderDeliverableProductModel
    {
        public int Id { get; set; }
        /// <summary>
        /// A new line starts at quantity 1, not 0, and IsProductReplaced starts false.
        /// </summary>
        public int Quantity { get; set; } = 1;
        public decimal TotalAmount { get; set; }
        public bool IsProductReplaced { get; set; } = false;
        public PromoRedemptionsModel PromoRedemption { get; set; }
        public EventProductModel EventProduct { get; set; }
        public OrderDeliverableModel Deliverable { get; set; }
        public Addons.AddonModel StoreProduct { get; set; }
        public Addons.AddonOptions StoreProductOption { get; set; }
        public SubscriptionOrderModel? SubscriptionOrder { get; set; }
        public RecordStatusModel? RecordStatus { get; set; }
        public bool IsDeleted { get; set; }

        public OrderDeliverableProductModel() { }
    }
}

/*
 * Records one use of a promo code: the promo and order, an optional deliverable product id, the
 * user, the discount given, the code text, an optional promo value, the record status, the promo
 * type and an optional UTC touch time.
 */
using System;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.User;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoRedemptionsModel
    {
        public PromoCodeModel Promo { get; set; }
        public OrderModel Order { get; set; }
        public int? OrderDeliverableProductId { get; set; }
        public UserModel User { get; set; }
        public decimal TotalDiscount { get; set; }
        public string PromoCode { get; set; }
        public decimal? PromoValue { get; set; }
        public RecordStatusModel RecordStatus { get; set; }
        public PromoTypeModel PromoType { get; set; }
        public DateTime? TouchDateUtc { get; set; }
    }
}

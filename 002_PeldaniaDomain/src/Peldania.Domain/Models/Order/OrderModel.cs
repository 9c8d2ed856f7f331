/*
 * Represents a full order on top of the editable order fields: reference, total, transaction,
 * deliverables, subscriptions, payment records, promo data and cached balance figures.
 * OrderBalanceCache groups nullable totals. Its Clear method resets every one of them to null, so
 * an unset figure reads as null rather than zero.
 */
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.PromoCodes;
using PeldaNia.Domain.Models.Subscription;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Models.User;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Order
{
    public class OrderModel : OrderEditModel
    {
        #region json block
        /// <summary>
        /// Initialized with default, which is null for a string, despite the non-nullable type;
        /// Transaction below starts null the same way.
        /// </summary>
        [JsonPropertyName("orderReference")]
        public string OrderReference { get; set; } = default;
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        [JsonPropertyName("transaction")]
        public TransactionModel Transaction { get; set; } = default;
        /// <summary>
        /// Deliverables and Subscriptions have no initializer and start null on a new instance.
        /// </summary>
        [JsonPropertyName("deliverables")]
        public List<OrderDeliverableModel> Deliverables { get; set; }
        [JsonPropertyName("subscriptions")]
        public List<SubscriptionOrderModel> Subscriptions { get; set; }
        [JsonPropertyName("notes")]
        public string? Notes { get; set; }
        [JsonPropertyName("updateToken")]
        public string? UpdateToken { get; set; }
        /// <summary>
        /// This property and the ones below through BalanceDue have no JSON name; CardUpdates keeps
        /// the JSON name cardUpodates, so clients must use that exact spelling.
        /// </summary>
        public RecordStatusModel? RecordStatus { get; set; }
        public decimal? CurrentTotalSales { get; set; }
        public decimal? CurrentAmountPaid { get; set; }
        public PromoCodeModel? PromoCode { get; set; }
        public decimal? PromoDiscount { get; set; }
        public bool IsOffline { get; set; } = default;
        public int? TransactionId { get; set; }
        public List<UserAddressModel>? Addresses { get; set; }
        public List<Transaction.TransactionChargeModel>? Charges { get; set; }
        public List<Transaction.TransactionRefundModel>? Refunds { get; set; }
        public OrderBalanceCache? BalanceCache { get; set; }

        public decimal? AdjustedFees { get; set; }
        public decimal? BalanceDue { get; set; }
        [JsonPropertyName("cardUpodates")]
        public List<PaymentMethodUpdateModel> CardUpdates { get; set; } = new List<PaymentMethodUpdateModel>();

        #endregion
    }

    public class OrderBalanceCache
    {
        public decimal? OderTotal { get; set; }
        public decimal? ProductTotal { get; set; }
        public decimal? DonationTotal { get; set; }
        public decimal? SubscriptionTotal { get; set; }
        public decimal? SubscriptionFeeTotal { get; set; }
        public decimal? CurrentBalanceDue { get; set; }
        public decimal? CancelledPromoAmount { get; set; }

        /// <summary>
        /// Sets all seven cached figures back to null; it touches no other state.
        /// </summary>
        public void Clear()
        {
            this.OderTotal = null;
            this.ProductTotal = null;
            this.DonationTotal = null;
            this.SubscriptionTotal = null;
            this.SubscriptionFeeTotal = null;
            this.CurrentBalanceDue = null;
            this.CancelledPromoAmount = null;
        }
    }
}

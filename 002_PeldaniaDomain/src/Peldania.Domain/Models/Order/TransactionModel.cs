/*
 * Records a payment transaction: the paying user or email, and totals split into flat, percentage
 * and donation amounts. It also holds the external payment provider identifiers, card digits,
 * timestamp, chargeback flag, and record and fee status.
 */
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.User;
using PeldaNia.Domain.Services.Interfaces;
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Order
{
    public class TransactionModel
    {
        /// <summary>
        /// UserId has no JSON name, while User is serialized; they are separate properties, and
        /// nothing here keeps them in step.
        /// </summary>
        public int? UserId { get; set; }
        [JsonPropertyName("user")]
        public UserModel? User { get; set; }
        [JsonPropertyName("email")]
        public string? Email { get; set; } = default;
        public string? Description { get; set; } = default;
        [JsonPropertyName("isCompleted")]
        public bool IsCompleted { get; set; }
        [JsonPropertyName("totalAmount")]
        public decimal TotalAmount { get; set; }
        public decimal FlatFeeAmount { get; set; }
        public decimal? DonationAmount { get; set; }
        public decimal? DonationFeeAmount { get; set; }
        public decimal PercentTotalAmount { get; set; }
        public string? ExtChargeId { get; set; }
        public string? ExtCardId { get; set; }
        public string? ExtBalanceTransactioId { get; set; }
        public string? ExtCustomerId { get; set; }
        public string? ExtClientId { get; set; }
        public string? ExtClientSecret { get; set; }
        public string? CardLast4Digits { get; set; }
        [JsonPropertyName("timeStampUtc")]
        public DateTime TimestampUtc { get; set; } = DateTime.MinValue;
        public bool IsChargeback { get; set; }
        public RecordStatusModel? RecordStatus { get; set; }
        public RecordStatusModel? FeeStatus { get; set; }


    }
}

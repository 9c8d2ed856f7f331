/*
 * Records one change of payment method: the external customer, client and card identifiers, the
 * card's last four digits, the previous client id and secret, and a UTC timestamp.
 */
using System;

namespace PeldaNia.Domain.Models.Order
{
    public class PaymentMethodUpdateModel
    {
        public int Id { get; set; }
        public string? ExtCustomerId { get; set; }
        public string? ExtClientId { get; set; }
        public string? ExtClientSecret { get; set; }
        public string? ExtCardId { get; set; }
        public string? CardLast4Digits { get; set; }
        public string? OldExtClientId { get; set; }
        public string? OldExtClientSecret { get; set; }
        public DateTime TimestampUtc { get; set; }
    }
}

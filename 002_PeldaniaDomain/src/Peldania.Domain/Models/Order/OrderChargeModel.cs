/*
 * Holds one decimal charge amount, read and written as chargeAmount in JSON.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Order
{
    public class OrderChargeModel
    {
        [JsonPropertyName("chargeAmount")]
        public decimal ChargeAmount { get; set; }
    }
}

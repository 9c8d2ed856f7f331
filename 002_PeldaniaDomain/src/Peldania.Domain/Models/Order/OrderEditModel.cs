/*
 * Extends the base order fields with the JSON id of an existing order.
 */
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.Order
{
    public class OrderEditModel : BaseOrderModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
    }
}

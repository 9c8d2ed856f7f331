/*
 * Adds an integer id, sent in JSON as "id", to the inherited base promo code fields.
 */
using PeldaNia.Domain.Models.Base;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoCodeEditModel : BasePromoCodeModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
    }
}

/*
 * A promo code as JSON: the code, its event and day ids, its type as a PromoCodeType number (1
 * orders, 2 products, 3 subscriptions) and the race ids it covers.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class ValidPromoModel
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }
        [JsonPropertyName("eventId")]
        public int EventId { get; set; }
        [JsonPropertyName("dayId")]
        public int DayId { get; set; }
        /// <summary>
        /// A PromoCodeType value
        /// </summary>
        [JsonPropertyName("promoType")]
        public int PromoType { get; set; }
        /// <summary>
        /// This starts empty, so the JSON may leave it out.
        /// </summary>
        [JsonPropertyName("enabledRaces")]
        public List<int> EnabledRaces { get; set; } = new List<int>();
    }
}

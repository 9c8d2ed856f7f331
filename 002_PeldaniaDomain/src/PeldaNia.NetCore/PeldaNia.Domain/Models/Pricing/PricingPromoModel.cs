/*
 * Extends the promo edit model, with its id and base promo fields, to show a promo in a pricing
 * context. It adds the event and day it was checked against, the event's name, whether it is
 * valid, details text, an optional count of remaining uses, and the races and store products it
 * covers.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.PromoCodes;

namespace PeldaNia.Domain.Models.Pricing
{
    public class PricingPromoModel : PromoCodeEditModel
    {
        [JsonPropertyName("eventId")]
        public int EventId { get; set; }
        [JsonPropertyName("dayId")]
        public int DayId { get; set; }
        [JsonPropertyName("eventName")]
        public string EventName { get; set; }
        [JsonPropertyName("isValid")]
        public bool IsValid { get; set; }
        [JsonPropertyName("promoDetails")]
        public string PromoDetails { get; set; }
        /// <summary>
        /// Nullable, so a missing use count stays null rather than reading as zero uses.
        /// </summary>
        [JsonPropertyName("availableUses")]
        public int? AvailableUses { get; set; }
        /// <summary>
        /// These JSON names, "promoRaces" and "promoStoreProducts", differ from PromoCodeModel's
        /// "promoraces" and "promoaddons". System.Text.Json matches names case-sensitively by
        /// default, so the two shapes do not map onto each other.
        /// </summary>
        [JsonPropertyName("promoRaces")]
        public List<PromoRacesModel> PromoRaces { get; set; } = new List<PromoRacesModel>();
        [JsonPropertyName("promoStoreProducts")]
        public List<PromoStoreProductsModel> PromoStoreProducts { get; set; } = new List<PromoStoreProductsModel>();
    }
}

/*
 * Holds a full promo code: its id and base fields, its event, redemption counts for orders and for
 * registrations, and its race and add-on links.
 */
using PeldaNia.Domain.Models.Event;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoCodeModel : PromoCodeEditModel
    {
        [JsonPropertyName("event")]
        public EventModel Event { get; set; }
        [JsonPropertyName("orderRedemptionCount")]
        public int OrderRedemptionCount { get; set; }
        [JsonPropertyName("registrationRedemptionCount")]
        public int RegistrationRedemptionCount { get; set; }
        /// <summary>
        /// The JSON names here are all lowercase, "promoraces" and "promoaddons". By default
        /// System.Text.Json will not bind "promoRaces" to this property.
        /// </summary>
        [JsonPropertyName("promoraces")]
        public List<PromoRacesModel> PromoRaces { get; set; } = new List<PromoRacesModel>();
        [JsonPropertyName("promoaddons")]
        public List<PromoStoreProductsModel> PromoAddons { get; set; } = new List<PromoStoreProductsModel>();
    }
}

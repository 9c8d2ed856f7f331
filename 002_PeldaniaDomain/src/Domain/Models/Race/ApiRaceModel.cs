/*
 * Race payload for API responses. It extends the editable race with availability flags, price and
 * fees, an optional remaining-quantity count and profile image links, each under an explicit
 * camelCase JSON name.
 */
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Models.Order;
using System;
using System.Text.Json.Serialization;


namespace PeldaNia.Domain.Models.Race
{
    public class ApiRaceModel : RaceEditModel
    {
        [JsonPropertyName("isUnavailable")]
        public bool IsUnavailable { get; set; }
        [JsonPropertyName("isSoldOut")]
        public bool IsSoldOut { get; set; }        
        [JsonPropertyName("price")]
        public decimal Price { get; set; }
        [JsonPropertyName("fees")]
        public decimal Fees { get; set; }
        /// <summary>
        /// Nullable, so a race can carry no remaining count at all; ShowQuantityRemaining is a
        /// separate flag and is not derived from this value.
        /// </summary>
        [JsonPropertyName("quantityRemaining")]
        public int? QuantityRemaining { get; set; }
        [JsonPropertyName("showQuantityRemaining")]
        public bool ShowQuantityRemaining { get; set; }
        [JsonPropertyName("profileImageUri")]
        public Uri ProfileImageUri { get; set; }
        [JsonPropertyName("profileThumbnailUri")]
        public Uri ProfileThumbnailUri { get; set; }
    }
}

/*
 * Describes a race as offered for registration. It extends the race edit model with availability
 * flags, a waiver, price, fees, event and product links, age limits, quantity display, ordering,
 * email header and footer overrides, bib assignments and subscription products. Most properties
 * have camelCase JSON names. The ones without use their C# names with the default serializer
 * settings.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Subscription;

namespace PeldaNia.Domain.Models.Race
{
    public class RaceModel : RaceEditModel
    {
        [JsonPropertyName("isDisabled")]
        public bool IsDisabled { get; set; }

        [JsonPropertyName("isUnavailable")]
        public bool IsUnavailable { get; set; }

        [JsonPropertyName("isSoldOut")]
        public bool IsSoldOut { get; set; }

        [JsonPropertyName("raceWaiver")]
        public string RaceWaiver { get; set; }

        [JsonPropertyName("price")]
        public decimal Price { get; set; }

        [JsonPropertyName("priceName")]
        public string PriceName { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        /// <summary>
        /// SoldQuantity and ReferralPoints have no JsonPropertyName, so they serialize as
        /// "SoldQuantity" and "ReferralPoints" under default options.
        /// </summary>
        public int? SoldQuantity { get; set; }

        public int? ReferralPoints { get; set; }

        /// <summary>
        /// Both age limits are nullable, so a missing bound stays null instead of reading as zero.
        /// </summary>
        [JsonPropertyName("minAge")]
        public int? MinAge { get; set; }

        [JsonPropertyName("maxAge")]
        public int? MaxAge { get; set; }

        /// <summary>
        /// Unlike the lists below, Product has no initializer and starts as null.
        /// </summary>
        public ProductModel Product { get; set; }

        /// <summary>
        /// EventProductId is nullable, while ProductId is a plain int that defaults to 0 when
        /// unset.
        /// </summary>
        [JsonPropertyName("eventProductId")]
        public int? EventProductId { get; set; }

        [JsonPropertyName("productId")]
        public int ProductId { get; set; }

        [JsonPropertyName("showDetails")]
        public RaceCategoryInfoType ShowDetails { get; set; }

        [JsonPropertyName("raceInfo")]
        public string RaceInfo { get; set; }

        [JsonPropertyName("categoryId")]
        public int CategoryId { get; set; }

        [JsonPropertyName("showQuantityRemaining")]
        public bool ShowQuantityRemaining { get; set; }

        /// <summary>
        /// Nullable even though the ShowQuantityRemaining flag exists, so a race with no remaining
        /// count can still carry the flag.
        /// </summary>
        [JsonPropertyName("quantityRemaining")]
        public int? QuantityRemaining { get; set; }

        [JsonPropertyName("motioId")]
        public string MotioId { get; set; }

        public int DisplayOrder { get; set; }

        [JsonPropertyName("fees")]
        public decimal Fees { get; set; }

        /// <summary>
        /// The header and footer override texts and the two disable flags are separate properties.
        /// This class does not decide which one wins when both an override and a disable flag are
        /// set.
        /// </summary>
        public string EmailHeaderOverride { get; set; }
        public string EmailFooterOverride { get; set; }
        public bool DisableEmailHeader { get; set; }
        public bool DisableEmailFooter { get; set; }
        /// <summary>
        /// Starts empty and has no JSON name, so it is written as "RaceBibAssignments" under
        /// default options.
        /// </summary>
        public List<RaceBibAssignmentModel> RaceBibAssignments { get; set; } = new List<RaceBibAssignmentModel>();
        /// <summary>
        /// Starts as an empty list, so a race without subscription products has zero entries rather
        /// than null.
        /// </summary>
        [JsonPropertyName("subscriptionProducts")]
        public List<SubscriptionProductModel> SubscriptionProducts { get; set; } = new List<SubscriptionProductModel>();
    }
}

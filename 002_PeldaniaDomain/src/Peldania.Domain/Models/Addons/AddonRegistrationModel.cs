/*
 * Carries one add-on line of a registration as JSON with camelCase names. It groups the add-on's
 * ids (Id, ProductId, EventProductId, CategoryId), its price and quantities, its display and
 * requirement flags, a validation result and optional subscription details. It holds no logic, so
 * any limits between Quantity, MaxQuantity and AvailableQuantity, or between IsValid and
 * ValidationMessage, are kept by whatever code fills it.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class AddonRegistrationModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("price")]
        public decimal Price { get; set; }

        [JsonPropertyName("quantity")]
        public int Quantity { get; set; }

        [JsonPropertyName("categoryId")]
        public int CategoryId { get; set; }

        [JsonPropertyName("productId")]
        public int ProductId { get; set; }

        [JsonPropertyName("eventProductId")]
        public int EventProductId { get; set; }

        [JsonPropertyName("isRequired")]
        public bool IsRequired { get; set; }

        /// <summary>
        /// Nullable, so it stays null when the JSON omits it or sends null, unlike
        /// AvailableQuantity, which becomes 0.
        /// </summary>
        [JsonPropertyName("maxQuantity")]
        public int? MaxQuantity { get; set; }

        [JsonPropertyName("availableQuantity")]
        public int AvailableQuantity { get; set; }

        [JsonPropertyName("showAddon")]
        public bool ShowAddon { get; set; }

        [JsonPropertyName("optionRequired")]
        public bool OptionRequired { get; set; }

        /// <summary>
        /// Null when the JSON carries no selection; nothing here ties it to OptionRequired.
        /// </summary>
        [JsonPropertyName("selectedOption")]
        public int? SelectedOption { get; set; }

        [JsonPropertyName("isValid")]
        public bool IsValid { get; set; }

        [JsonPropertyName("validationMessage")]
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Both subscription fields are nullable and stay null unless the JSON sets them.
        /// </summary>
        [JsonPropertyName("subscriptionProductId")]
        public int? SubscriptionProductId { get; set; }

        [JsonPropertyName("subscriptionNumPayments")]
        public int? SubscriptionNumPayments { get; set; }

        [JsonPropertyName("isOngoing")]
        public bool IsOngoing { get; set; }
    }
}

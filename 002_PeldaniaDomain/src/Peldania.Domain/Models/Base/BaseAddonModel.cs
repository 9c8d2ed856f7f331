/*
 * Holds the descriptive and display fields shared by add-on models, each mapped to a camel-case
 * JSON name. AddonModel derives from it and adds price, event and file-bucket data. Options and
 * Races start as empty lists, so consumers can iterate them without null checks when the JSON
 * omits them. An explicit JSON null still replaces them with null.
 */
using PeldaNia.Domain.Models.Addons;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseAddonModel
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("longDesc")]
        public string LongDesc { get; set; }

        [JsonPropertyName("subText")]
        public string SubText { get; set; }

        [JsonPropertyName("sku")]
        public string SKU { get; set; }

        [JsonPropertyName("image")]
        public Uri Image { get; set; }

        /// <summary>
        /// Null leaves the maximum unset, which is a different state from a maximum of 0.
        /// </summary>
        [JsonPropertyName("maxQuantity")]
        public int? MaxQuantity { get; set; }

        [JsonPropertyName("isRequired")]
        public bool IsRequired { get; set; }

        /// <summary>
        /// AsAddon, AsStoreItem and AsPublicItem are independent booleans, so one record can be
        /// flagged for several of these at once, or for none.
        /// </summary>
        [JsonPropertyName("asAddon")]
        public bool AsAddon { get; set; }

        [JsonPropertyName("asStoreItem")]
        public bool AsStoreItem { get; set; }

        [JsonPropertyName("asPublicItem")]
        public bool AsPublicItem { get; set; }

        [JsonPropertyName("displayOrder")]
        public int DisplayOrder { get; set; }

        [JsonPropertyName("optionLabel")]
        public string OptionLabel { get; set; }

        [JsonPropertyName("profileImageUri")]
        public Uri ProfileImageUri { get; set; }

        [JsonPropertyName("profileImageFid")]
        public string ProfileImageFid { get; set; }

        [JsonPropertyName("profileThumbnailUri")]
        public Uri ProfileThumbnailUri { get; set; }

        [JsonPropertyName("motioId")]
        public string MotioId { get; set; }

        [JsonPropertyName("options")]
        public List<AddonOptions> Options { get; set; } = new List<AddonOptions>();

        [JsonPropertyName("races")]
        public List<AddonRaces> Races { get; set; } = new List<AddonRaces>();
    }
}

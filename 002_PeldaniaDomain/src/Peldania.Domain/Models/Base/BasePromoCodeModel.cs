/*
 * Holds the fields common to promo-code models: code, amount, validity window, type, apply target,
 * category, tags, notes and usage limits. Type, ApplyTo and Category start as empty instances. The
 * limits, end time, disabled flag and create time are nullable and use null to mean unset.
 */
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.PromoCodes;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    /// <summary>
    /// PromoCode base model
    /// </summary>
    public class BasePromoCodeModel
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("amount")]
        public decimal Amount { get; set; }

        [JsonPropertyName("startTimeUtc")]
        public DateTime StartTimeUtc { get; set; }

        /// <summary>
        /// Null leaves the end unset, whereas StartTimeUtc cannot be null and is DateTime.MinValue
        /// when the JSON omits it.
        /// </summary>
        [JsonPropertyName("endTimeUtc")]
        public DateTime? EndTimeUtc { get; set; }

        [JsonPropertyName("type")]
        public PromoTypeModel Type { get; set; } = new PromoTypeModel();

        [JsonPropertyName("tags")]
        public string Tags { get; set; }

        [JsonPropertyName("applyTo")]
        public PromoApplyModel ApplyTo { get; set; } = new PromoApplyModel();

        [JsonPropertyName("transactionLimit")]
        public int? TransactionLimit { get; set; }

        [JsonPropertyName("registrationLimit")]
        public int? RegistrationLimit { get; set; }

        [JsonPropertyName("notes")]
        public string Notes { get; set; }

        /// <summary>
        /// A bool? has three states, so null here is distinct from false.
        /// </summary>
        [JsonPropertyName("isDisabled")]
        public bool? IsDisabled { get; set; }

        /// <summary>
        /// CategoryId and the Category object are separate values that this class does not keep in
        /// step, and CategoryId is named by the serializer's default because it has no
        /// JsonPropertyName.
        /// </summary>
        public int? CategoryId { get; set; }

        [JsonPropertyName("category")]
        public PromoCategoryModel Category { get; set; } = new PromoCategoryModel();
        public DateTime? CreateTimeUtc { get; set; }
        public List<string> LastUpdatedBy { get; set; }
    }
}

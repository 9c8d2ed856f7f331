using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseQuestionModel
    {
        [JsonPropertyName("text")]
        public string Text { get; set; }

        [JsonPropertyName("subText")]
        public string SubText { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("placeholderText")]
        public string PlaceholderText { get; set; }

        [JsonPropertyName("isRequired")]
        public bool IsRequired { get; set; }

        [JsonPropertyName("isNumeric")]
        public bool IsNumeric { get; set; }

        [JsonPropertyName("maxLength")]
        public int? MaxLength { get; set; }

        [JsonPropertyName("referenceTypeId")]
        public int? ReferenceTypeId { get; set; }

        /// <summary>
        /// Group of the GLOBAL area's answer types this question uses when it has none of its own
        /// </summary>
        [JsonPropertyName("globalGroup")]
        public string GlobalGroup { get; set; }

        /// <summary>
        /// Name of the page area (QuestionNamedArea) the question shows in
        /// </summary>
        [JsonPropertyName("areaName")]
        public string AreaName { get; set; }

        /// <summary>
        /// Drop the answer when the participant changes race
        /// </summary>
        [JsonPropertyName("resetOnChange")]
        public bool ResetOnChange { get; set; }

        [JsonPropertyName("row")]
        public int Row { get; set; }

        [JsonPropertyName("column")]
        public int Column { get; set; }
    }
}

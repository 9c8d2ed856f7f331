/*
 * Holds one response to a question. The value lives in one of several nullable slots (text, extra
 * text, number, time of day or date) next to a ResponseType value. The response also carries the
 * ids of its question, answer and answer type, an optional reference type, a validity flag, the
 * area name and the answer type group. Every property has a fixed camelCase JSON name.
 */
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Questions
{
    public class QuestionAnswerResponseModel
    {
        [JsonPropertyName("responseText")]
        public string ResponseText { get; set; }
        [JsonPropertyName("responseExtra")]
        public string ResponseExtra { get; set; }
        /// <summary>
        /// The number, time and date slots are nullable, so slots that a response does not use stay
        /// null instead of holding 0, a zero time span or the minimum date.
        /// </summary>
        [JsonPropertyName("responseNumber")]
        public int? ResponseNumber { get; set; }
        [JsonPropertyName("responseTime")]
        public TimeSpan? ResponseTime { get; set; }
        [JsonPropertyName("responseDate")]
        public DateTime? ResponseDate { get; set; }
        [JsonPropertyName("responseType")]
        public ResponseType ResponseType { get; set; }
        /// <summary>
        /// Kept next to ResponseText, so the text before an edit and the new text can be sent
        /// together.
        /// </summary>
        [JsonPropertyName("oldText")]
        public string OldText { get; set; }
        [JsonPropertyName("questionId")]
        public int QuestionId { get; set; }
        [JsonPropertyName("answerId")]
        public int AnswerId { get; set; }
        [JsonPropertyName("answerTypeId")]
        public int AnswerTypeId { get; set; }
        [JsonPropertyName("referenceTypeId")]
        public int? ReferenceTypeId { get; set; }
        [JsonPropertyName("isValid")]
        public bool IsValid { get; set; }
        [JsonPropertyName("areaName")]
        public string AreaName { get; set; }
        [JsonPropertyName("answerTypeGroup")]
        public String AnswerTypeGroup { get; set; }
    }
}

/*
 * One answer type of a question as JSON: its id, name, shown text, group, display order and
 * AnswerType.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Questions
{
    public class QuestionAnswerTypeModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [JsonPropertyName("text")]
        public string Text { get; set; }
        /// <summary>
        /// This is a string; for time questions it holds an AnswerTypeGroup name.
        /// </summary>
        [JsonPropertyName("group")]
        public string Group { get; set; }
        [JsonPropertyName("displayOrder")]
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Unless the serializer options add a string converter, System.Text.Json reads this as a
        /// number, from 0 for Text to 6 for Time.
        /// </summary>
        [JsonPropertyName("answerType")]
        public AnswerType AnswerType { get; set; }
    }
}

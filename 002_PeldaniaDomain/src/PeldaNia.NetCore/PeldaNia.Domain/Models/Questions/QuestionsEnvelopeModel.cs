/*
 * Wraps the questions for a single race, identified by raceId. The list starts empty.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Questions
{
    public class QuestionsEnvelopeModel
    {

        [JsonPropertyName("raceId")]
        public int RaceId { get; set; }
        [JsonPropertyName("questions")]
        public List<QuestionModel> Questions { get; set; } = new List<QuestionModel>();
        
    }
}

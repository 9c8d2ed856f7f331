/*
 * Adds an integer id, a validation message and the allowed answer types, which start as an empty
 * list, to the inherited base question fields.
 */
using PeldaNia.Domain.Models.Base;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Questions
{
    public class QuestionModel : BaseQuestionModel
    {

        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("validationMessage")]
        public string ValidationMessage { get; set; }
        [JsonPropertyName("answerTypes")]
        public List<QuestionAnswerTypeModel> AnswerTypes { get; set; } = new List<QuestionAnswerTypeModel>();
    }
}

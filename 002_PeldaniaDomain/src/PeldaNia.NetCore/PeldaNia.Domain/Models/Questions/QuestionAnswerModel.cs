/*
 * Holds a question with an optional reference type, a rank number and its responses, which start
 * as an empty list.
 */
using System.Collections.Generic;


namespace PeldaNia.Domain.Models.Questions
{
    public class QuestionAnswerModel
    {
        public QuestionModel Question { get; set; }
        public int? ReferenceTypeId { get; set; }
        public int RankNum { get; set; }
        public List<QuestionAnswerResponseModel> Responses { get; set; } = new List<QuestionAnswerResponseModel>();
    }
}

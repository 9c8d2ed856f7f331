namespace PeldaNia.Domain.Models.Questions
{
    /// <summary>
    /// Groups (QuestionAnswerTypeModel.Group) of a time question's answer types
    /// </summary>
    public enum AnswerTypeGroup
    {
        Hours,
        Minutes
    }
}

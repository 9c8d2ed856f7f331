namespace PeldaNia.Domain.Models.Questions
{
    /// <summary>
    /// How a question's answers are shown: the first answer type of a question picks the control
    /// </summary>
    public enum AnswerType
    {
        Text,
        TextArea,
        Dropdown,
        OpenText,
        MultipleChoice,
        Checklist,
        Time
    }
}

namespace PeldaNia.Domain.Models.Questions
{
    /// <summary>
    /// Page areas questions are placed in (QuestionModel.AreaName); GLOBAL holds the shared answer types
    /// </summary>
    public enum QuestionNamedArea
    {
        GLOBAL,
        ParticipantInfo,
        RaceInfo,
        AdditionalInfo
    }
}

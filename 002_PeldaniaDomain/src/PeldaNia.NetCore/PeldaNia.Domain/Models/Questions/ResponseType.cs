namespace PeldaNia.Domain.Models.Questions
{
    /// <summary>
    /// Which field of a response holds the answer: ResponseText, ResponseNumber or ResponseTime
    /// </summary>
    public enum ResponseType
    {
        Text,
        Number,
        Time
    }
}

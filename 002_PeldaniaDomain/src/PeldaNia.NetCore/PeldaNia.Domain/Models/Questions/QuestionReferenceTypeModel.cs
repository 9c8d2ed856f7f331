/*
 * Lookup entry with an id, a name and a short description.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Questions
{
    public class QuestionReferenceTypeModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDesc { get; set; }
    }
}

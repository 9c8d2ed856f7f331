using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Racer
{
    public class RacerModel
    {
        [JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [JsonPropertyName("lastName")]
        public string LastName { get; set; }
    }
}

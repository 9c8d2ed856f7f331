/*
 * Pairs a race id with a person's email and name for JSON; none of the strings is checked or
 * required here.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Racer
{
    public class UserRaceModel
    {
        [JsonPropertyName("raceId")]
        public int RaceId { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }

        [JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [JsonPropertyName("lastName")]
        public string LastName { get; set; }
    }
}

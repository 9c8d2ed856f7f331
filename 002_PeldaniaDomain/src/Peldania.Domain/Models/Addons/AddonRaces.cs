/*
 * Wraps one race for JSON; Race starts as a new RaceModel, not null.
 */
using PeldaNia.Domain.Models.Race;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class AddonRaces
    {
        [JsonPropertyName("race")]
        public RaceModel Race { get; set; } = new RaceModel();
    }
}

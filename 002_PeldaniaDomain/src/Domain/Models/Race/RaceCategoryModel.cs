/*
 * A race category with its id and the races it groups; Races starts empty rather than null.
 */
using PeldaNia.Domain.Models.Base;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Race
{
    public class RaceCategoryModel : BaseRaceCategoryModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("races")]
        public List<RaceModel> Races { get; set; } = new List<RaceModel>();
    }
}

/*
 * Shared base holding only a race name, serialized as name.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseRaceModel
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
    }
}

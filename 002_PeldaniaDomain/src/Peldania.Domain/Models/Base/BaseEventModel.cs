using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseEventModel
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("city")]
        public string City { get; set; }
    }
}

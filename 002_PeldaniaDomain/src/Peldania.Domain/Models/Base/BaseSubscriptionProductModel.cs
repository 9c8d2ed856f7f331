/*
 * Holds the shared JSON fields of a subscription product: its id, name, long description, sub text
 * and the event day id, all under camelCase names.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseSubscriptionProductModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("longDesc")]
        public string LongDesc { get; set; }

        [JsonPropertyName("subText")]
        public string SubText { get; set; }

        [JsonPropertyName("eventDayId")]
        public int EventDayId { get; set; }
    }
}

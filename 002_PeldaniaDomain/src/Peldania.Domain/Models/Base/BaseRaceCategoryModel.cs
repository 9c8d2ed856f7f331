/*
 * Holds a race category's name, layout column and display order for one event and event day. The
 * flags and ids have no JsonPropertyName, so they use default serializer naming.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseRaceCategoryModel
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
        
        public bool IsDisabled { get; set; }

        public bool IsDeleted { get; set; }

        [JsonPropertyName("column")]
        public int Column { get; set; }
        
        [JsonPropertyName("displayOrder")]
        public int DisplayOrder { get; set; }

        public int EventId { get; set; }
        public int EventDayId { get; set; }
    }
}

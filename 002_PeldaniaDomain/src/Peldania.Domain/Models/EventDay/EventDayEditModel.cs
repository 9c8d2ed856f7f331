/*
 * Adds the event-day id, serialized as id, to the inherited UTC day.
 */
using PeldaNia.Domain.Models.Base;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventDay
{
    public class EventDayEditModel : BaseEventDayModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
    }
}

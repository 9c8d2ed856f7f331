/*
 * Adds a disabled flag and the event config to the edit model's id and date. Config stays null
 * until set.
 */
using PeldaNia.Domain.Models.Event;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventDay
{
    public class EventDayModel : EventDayEditModel
    {
        [JsonPropertyName("isDisabled")]
        public bool IsDisabled { get; set; }
        [JsonPropertyName("config")]
        public EventConfigModel Config { get; set; }
    }
}

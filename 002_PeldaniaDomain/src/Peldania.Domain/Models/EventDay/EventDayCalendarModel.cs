/*
 * Extends an event day with its event and an IsUpcoming flag.
 */
using PeldaNia.Domain.Models.Event;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventDay
{
    public class EventDayCalendarModel : EventDayModel
    {
        [JsonPropertyName("event")]
        public EventModel Event { get; set; }
        /// <summary>
        /// The new modifier hides the inherited Config, so code holding this object as
        /// EventDayModel reads a separate value.
        /// </summary>
        [JsonPropertyName("config")]
        public new EventConfigModel Config { get; set; }
        public bool IsUpcoming { get; set; }
    }
}

/*
 * Holds the single non-nullable UTC day that the event-day create and edit models inherit.
 */
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseEventDayModel
    {
        [JsonPropertyName("eventDayUtc")]
        public DateTime EventDayUtc { get; set; }
    }
}

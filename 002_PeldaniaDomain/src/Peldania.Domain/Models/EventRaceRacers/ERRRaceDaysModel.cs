/*
 * Wraps one event day date-time, serialized as eventDayUtc.
 */
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventRaceRacers
{
    public class ERRRaceDaysModel
    {
        [JsonPropertyName("eventDayUtc")]
        public DateTime EventDayUtc { get; set; }
    }
}

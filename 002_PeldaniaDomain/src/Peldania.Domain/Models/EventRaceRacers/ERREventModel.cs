/*
 * Extends the full event with a list of event days under the JSON name racedays, starting empty.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Race;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventRaceRacers
{
    public class ERREventModel : EventModel
    {
        [JsonPropertyName("racedays")]
        public List<EventDayModel> RaceDays { get; set; } = new List<EventDayModel>();
    }
}

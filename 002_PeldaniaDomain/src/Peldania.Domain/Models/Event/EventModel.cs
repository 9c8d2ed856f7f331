/*
 * Represents a full event: the editable fields plus its event day, races and configuration. Each
 * is initialized to an empty object or list, so a new instance has none of them null.
 */
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Race;
using PeldaNia.Domain.Services.Interfaces;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Event
{
    public class EventModel : EventEditModel
    {
        #region json
        [JsonPropertyName("eventDate")]
        public EventDayModel EventDate { get; set; } = new EventDayModel();

        [JsonPropertyName("races")]
        public List<RaceModel> Races { get; set; } = new List<RaceModel>();

        [JsonPropertyName("config")]
        public EventConfigModel Config { get; set; } = new EventConfigModel();

        public IServiceResult? ServiceResult { get; set; }
        #endregion
    }
}

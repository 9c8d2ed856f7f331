/*
 * Records one donation: the amount and fee, whom it is on behalf of, the donating racer, the
 * charity, event, deliverable and status, plus a kiosk flag.
 */
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.Order;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Donations
{
    public class DonationsModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        
        [JsonPropertyName("amount")]
        public decimal Amount { get; set; }
        
        [JsonPropertyName("feeAmount")]
        public decimal FeeAmount { get; set; }
        
        [JsonPropertyName("onBehalfOf")]
        public string OnBehalfOf { get; set; }
        
        /// <summary>
        /// Racer starts as an empty instance, while Charity and Deliverable have no initializer and
        /// stay null until set.
        /// </summary>
        [JsonPropertyName("racer")]
        public EventRaceRacersModel Racer { get; set; } = new EventRaceRacersModel();
        
        [JsonPropertyName("charity")]
        public DonationsCharityModel Charity { get; set; }
        
        /// <summary>
        /// Nullable, so a donation can exist without an event id.
        /// </summary>
        [JsonPropertyName("eventId")]
        public int? EventId { get; set; }
        
        [JsonPropertyName("deliverable")]
        public OrderDeliverableModel Deliverable { get; set; }
        
        /// <summary>
        /// Has no JsonPropertyName, so it is named by the serializer's default.
        /// </summary>
        public RecordStatusModel RecordStatus { get; set; }
        
        [JsonPropertyName("isKiosk")]
        public bool IsKiosk { get; set; }
    }
}

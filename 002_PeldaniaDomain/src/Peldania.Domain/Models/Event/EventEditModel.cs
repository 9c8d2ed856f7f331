/*
 * Extends the base event fields with the JSON id that identifies which existing event an edit
 * applies to.
 */
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Models.Base;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Race;

namespace PeldaNia.Domain.Models.Event
{
    public class EventEditModel : BaseEventModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
    }
}

/*
 * Adds nothing to BaseEventModel; creation requests carry exactly the base event fields.
 */
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Models.Race;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Event
{
    public class EventCreateModel : BaseEventModel
    {
    }
}

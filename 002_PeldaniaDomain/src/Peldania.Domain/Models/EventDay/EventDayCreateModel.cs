/*
 * Adds nothing to its base, so it carries only the UTC day.
 */
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.EventDay
{
    public class EventDayCreateModel : BaseEventDayModel
    {
    }
}

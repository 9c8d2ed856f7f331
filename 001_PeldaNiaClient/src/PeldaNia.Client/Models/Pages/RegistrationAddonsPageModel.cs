/*
 * Carries the /addons page's state for one participant: the event, day and race ids, which
 * features are switched on, and two add-on lists. Both lists start empty rather than null.
 */
using PeldaNia.Domain.Models.Addons;

namespace PeldaNia.Client.Models.Pages
{
    // /addons: the add-ons chosen for one participant.
    public class RegistrationAddonsPageModel : RegistrationBasePageModel
    {
        public int EventId { get; set; }
        public int DayId { get; set; }
        public int RaceId { get; set; }

        public bool EnableTeams { get; set; }
        public bool EnableDonations { get; set; }
        public bool EnableAddons { get; set; }
        public bool IsBypass { get; set; }
        public bool IsKiosk { get; set; }

        public List<AddonRegistrationModel> Addons { get; set; } = new List<AddonRegistrationModel>();
        public List<AddonRegistrationModel> PurchasedAddons { get; set; } = new List<AddonRegistrationModel>();
    }
}

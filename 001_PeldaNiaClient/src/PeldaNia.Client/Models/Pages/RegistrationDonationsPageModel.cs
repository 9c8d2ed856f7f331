/*
 * Holds the donations step's state: which event and day, the participant's name, offered and
 * already purchased charities, and flags for donations, teams, addons, bypass and kiosk use.
 */
using System.Collections.Generic;
using PeldaNia.Domain.Models.Donations;

namespace PeldaNia.Client.Models.Pages
{
    public class RegistrationDonationsPageModel : RegistrationBasePageModel
    {
        public bool EnableDonations { get; set; }

        public int EventId { get; set; }

        public int DayId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool EnableTeams { get; set; }
        
        /// <summary>
        /// Both lists start empty rather than null, so code reading them needs no null check before
        /// a value is assigned.
        /// </summary>
        public List<CharityRegistrationModel> Charities { get; set; } = new List<CharityRegistrationModel>();
        public List<CharityRegistrationModel> PurchasedCharities { get; set; } = new List<CharityRegistrationModel>();

        public bool EnableAddons { get; set; }

        public bool IsBypass { get; set; }

        public bool IsKiosk { get; set; }
    }
}

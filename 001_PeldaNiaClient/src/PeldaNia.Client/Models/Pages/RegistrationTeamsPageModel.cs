/*
 * Carries the /teams page's state. It holds the participant's name, the chosen team action, fields
 * for joining a team (id, name, password) and fields for creating one (name, optional password,
 * category and event). It also carries the feature flags copied from the event.
 */
namespace PeldaNia.Client.Models.Pages
{
    // /teams: join a team (TeamsActionIndex 2) or create one (3); 1 is no team.
    public class RegistrationTeamsPageModel : RegistrationBasePageModel
    {
        public int EventId { get; set; }
        public int DayId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public int TeamsActionIndex { get; set; }
        /// <summary>
        /// This is a plain int, so it reads as 0 until a team id is set.
        /// </summary>
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string TeamPassword { get; set; }
        public string CreatedTeamName { get; set; }
        /// <summary>
        /// Together with CreatedTeamPassword, this describes the password of the team being
        /// created, apart from TeamPassword, which is used for joining.
        /// </summary>
        public bool CreatedTeamPasswordEnabled { get; set; }
        public string CreatedTeamPassword { get; set; }
        public int CreatedTeamCategoryId { get; set; }
        public string CreatedTeamCategoryName { get; set; }
        public int CreatedTeamEventId { get; set; }

        public bool EnableTeams { get; set; }
        public bool EnableTeamsPassword { get; set; }
        public bool EnableDonations { get; set; }
        public bool EnableAddons { get; set; }
        public bool IsBypass { get; set; }
        public bool IsKiosk { get; set; }
    }
}

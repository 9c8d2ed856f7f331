/*
 * Carries step 1's state for one participant. The event and race fields hold the chosen race's
 * price, fees and age limits, alongside the participant's identity, contact and address fields,
 * the event's feature flags, the GoFundraise options and the demographic answers. Its contact,
 * birth date and address fields share names with RegistrationParticipantInfoPageModel.
 */
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.Questions;

namespace PeldaNia.Client.Models.Pages
{
    // Step 1, /register: the event, race, who registers, names, waiver and referral code.
    public class RegistrationParticipantDetailsPageModel : RegistrationBasePageModel
    {
        public int EventId { get; set; }
        public int DayId { get; set; }
        public string EventName { get; set; }
        public string EventDate { get; set; }
        /// <summary>
        /// The race fields are nullable, so an unset race, price or age limit is null rather than
        /// 0.
        /// </summary>
        public int? RaceId { get; set; }
        public int? EventProductId { get; set; }
        public string SelectedDistance { get; set; }
        public decimal? RacePrice { get; set; }
        public decimal? RaceFees { get; set; }
        public int? RaceMinAge { get; set; }
        public int? RaceMaxAge { get; set; }

        /// <summary>
        /// RegistrationExtensions.IsMe compares this with WhoToRegister[0] to decide whether the
        /// form-filler registers themself.
        /// </summary>
        public string WhoRadio { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ParticipantEmail { get; set; }
        public string SignedWaiverInitials { get; set; }
        public string ReferralCode { get; set; }
        public bool IsSelfApplied { get; set; }

        public string MobilePhoneCountryCode { get; set; }
        public int? MobilePhoneCountryCodeId { get; set; }
        public string MobilePhoneNumber { get; set; }
        public int? Gender { get; set; }
        /// <summary>
        /// The birth date parts are strings, so an unset part is null.
        /// ParticipantRegistrationFormValues offers months Jan = 1 through Dec = 12 and days 1
        /// through 31.
        /// </summary>
        public string DOBMonth { get; set; }
        public string DOBDay { get; set; }
        public string DOBYear { get; set; }
        public string DOBRaceDay { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public int? StateId { get; set; }
        public string Zip { get; set; }
        public string CountryCode { get; set; }
        public int? CountryCodeId { get; set; }

        /// <summary>
        /// These flags appear on each registration page model shown here.
        /// </summary>
        public bool EnableTeams { get; set; }
        public bool EnableTeamsPassword { get; set; }
        public bool EnableDonations { get; set; }
        public bool EnableAddons { get; set; }
        public bool EnableReferrals { get; set; }
        public bool ShowQuestions { get; set; }
        public bool IsBypass { get; set; }
        public bool IsKiosk { get; set; }

        public bool EnableGoFundraise { get; set; }
        public bool GoFundraiseRequired { get; set; }
        /// <summary>
        /// This list and DemographicResponses start empty, so reading them before anything is set
        /// gives no items rather than null.
        /// </summary>
        public List<GoFundraiseCharityModel> GoFundraiseCharities { get; set; } = new List<GoFundraiseCharityModel>();

        public List<QuestionAnswerResponseModel> DemographicResponses { get; set; } = new List<QuestionAnswerResponseModel>();
    }
}

/*
 * Carries step 2's state. It holds the ids and race age limits carried over from step 1, the
 * participant's phone, gender, birth date and address, an emergency contact, the feature flags,
 * the chosen GoFundraise charity and the demographic answers. Its field names match those on the
 * details page model.
 */
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.Questions;

namespace PeldaNia.Client.Models.Pages
{
    // Step 2, /info: address, birth date, phone, gender, emergency contact, questions, GoFundraise charity.
    public class RegistrationParticipantInfoPageModel : RegistrationBasePageModel
    {
        public int EventId { get; set; }
        public int DayId { get; set; }
        /// <summary>
        /// Unlike the details page's int? RaceId, this is a plain int, so an unset race reads as 0.
        /// </summary>
        public int RaceId { get; set; }
        public int? RaceMinAge { get; set; }
        public int? RaceMaxAge { get; set; }
        /// <summary>
        /// RegistrationExtensions.IsMe tests this value the same way as on the details page.
        /// </summary>
        public string WhoRadio { get; set; }
        public bool IsSelfApplied { get; set; }

        public string MobilePhoneCountryCode { get; set; }
        public int? MobilePhoneCountryCodeId { get; set; }
        public string MobilePhoneNumber { get; set; }
        public int? Gender { get; set; }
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
        /// These are the emergency contact's name, relation and phone, with the phone's country
        /// code kept both as text and as an id.
        /// </summary>
        public string EmergencyFirstName { get; set; }
        public string EmergencyLastName { get; set; }
        public string EmergencyRelation { get; set; }
        public string EmergencyPhoneCountryCode { get; set; }
        public int? EmergencyPhoneCountryCodeId { get; set; }
        public string EmergencyPhoneNumber { get; set; }
        public bool HideEmergencyContactInfo { get; set; }

        public bool EnableTeams { get; set; }
        public bool EnableDonations { get; set; }
        public bool EnableAddons { get; set; }
        public bool ShowQuestions { get; set; }
        public bool IsBypass { get; set; }
        public bool IsKiosk { get; set; }

        public bool EnableGoFundraise { get; set; }
        public bool GoFundraiseRequired { get; set; }
        public List<GoFundraiseCharityModel> GoFundraiseCharities { get; set; } = new List<GoFundraiseCharityModel>();
        /// <summary>
        /// This is nullable, so null means no charity has been set. GoFundraiseCharityName holds
        /// the matching name.
        /// </summary>
        public decimal? GoFundraiseCharityId { get; set; }
        public string GoFundraiseCharityName { get; set; }

        /// <summary>
        /// This list starts empty, like GoFundraiseCharities.
        /// </summary>
        public List<QuestionAnswerResponseModel> DemographicResponses { get; set; } = new List<QuestionAnswerResponseModel>();
    }
}

/*
 * State of one participant's registration across several validated steps. It holds a race summary
 * with age limits, per-step validation flags, bypass and kiosk modes, the entrant's personal,
 * address and emergency details, team choice, feature switches, subscription choice, selections
 * and fundraising options. It has no JsonPropertyName attributes, so any JSON names follow the
 * serializer's naming policy rather than fixed strings. RegistrationModel holds a list of these as
 * its participants.
 */
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.Questions;
using System.Collections.Generic;
using System.Text.Json.Serialization;


namespace PeldaNia.Domain.Models.Registration
{
    public class RacerRegistrationUiModel
    {        
        public string Key { get; set; }
        public int EventId { get; set; }
        public int DayId { get; set; }
        public int RaceId { get; set; }
        public int? EventProductId { get; set; }
        public int ProductId { get; set; }

        public string RaceName { get; set; }
        public decimal? RacePrice { get; set; }
        public decimal? RaceFees { get; set; }
        /// <summary>
        /// The age limits are nullable, so a race can have no lower or upper bound; nothing here
        /// checks that the minimum is below the maximum.
        /// </summary>
        public int? RaceMinAge { get; set; }
        public int? RaceMaxAge { get; set; }

        /// <summary>
        /// Five independent validation flags, one per step or section; each is false until set, and
        /// nothing here combines them.
        /// </summary>
        public bool IsValidatedStep1 { get; set; }
        public bool IsValidatedStep2 { get; set; }
        public bool IsValidatedTeams { get; set; }
        public bool IsValidatedDonations { get; set; }
        public bool IsValidatedAddons { get; set; }

        public bool IsBypass { get; set; }
        public bool IsKiosk { get; set; }

        public string EventName { get; set; }
        /// <summary>
        /// EventDate is a string, not a DateTime, so its format is whatever the caller stored.
        /// </summary>
        public string EventDate { get; set; }
        public string SelectedDistance { get; set; }

        /// <summary>
        /// WhoRadio is a raw string, unlike the typed RegisterFor value in RacerRegistrationModel.
        /// </summary>
        public string WhoRadio { get; set; }
        public string UserEmail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ParticipantEmail { get; set; }
        public string SignedWaiverInitials { get; set; }
        public string ReferralCode { get; set; }
        public string MobilePhoneCountryCode { get; set; }
        public int? MobilePhoneCountryCodeId { get; set; }
        public string MobilePhoneNumber { get; set; }
        /// <summary>
        /// Only Gender exists here, while RacerRegistrationModel also has GenderId.
        /// </summary>
        public int? Gender { get; set; }
        public string DobMonth { get; set; }
        public string DobDay { get; set; }
        public string DobYear { get; set; }
        public string DobRaceDay { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public int? StateId { get; set; }
        public string Zip { get; set; }
        public string CountryCode { get; set; }
        public int? CountryCodeId { get; set; }
        public string EmergencyFirstName { get; set; }
        public string EmergencyLastName { get; set; }
        public string EmergencyRelation { get; set; }
        public string EmergencyPhoneCountryCode { get; set; }
        public int? EmergencyPhoneCountryCodeId { get; set; }
        public string EmergencyPhoneNumber { get; set; }

        public bool IsSelfApplied { get; set; }
        public bool IsFirstMe { get; set; }
        public bool EnableTeams { get; set; }
        public bool EnableTeamsPassword { get; set; }
        public int TeamsActionIndex { get; set; }
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string CreatedTeamName { get; set; }
        public bool CreatedTeamPasswordEnabled { get; set; }
        public string CreatedTeamPassword { get; set; }
        public int CreatedTeamCategoryId { get; set; }
        public string CreatedTeamCategoryName { get; set; }
        public int CreatedTeamEventId { get; set; }
        public bool EnableDonations { get; set; }
        public bool EnableAddons { get; set; }
        /// <summary>
        /// EnableReferrals, ShowQuestions and HideEmergencyContactInfo exist only on this model and
        /// not on RacerRegistrationModel.
        /// </summary>
        public bool EnableReferrals { get; set; }
        public bool ShowQuestions { get; set; }
        public bool HideEmergencyContactInfo { get; set; }

        /// <summary>
        /// Plain ints, so 0 is how this model holds an unset subscription product or payment count,
        /// unlike the nullable pair in RacerRegistrationModel.
        /// </summary>
        public int SubscriptionProductId { get; set; }
        public int SubscriptionNumPayments { get; set; }
        public bool IsLoadedRunner { get; set; }

        /// <summary>
        /// All five lists start empty rather than null.
        /// </summary>
        public List<CharityRegistrationModel> Charities { get; set; } = new List<CharityRegistrationModel> { };
        public List<AddonRegistrationModel> Addons { get; set; } = new List<AddonRegistrationModel> { };
        public List<QuestionAnswerResponseModel> DemographicResponses { get; set; } = new List<QuestionAnswerResponseModel> { };
        public List<CharityRegistrationModel> PurchasedCharities { get; set; } = new List<CharityRegistrationModel> { };
        public List<AddonRegistrationModel> PurchasedAddons { get; set; } = new List<AddonRegistrationModel> { };
        public bool EnableGoFundraise { get; set; }
        public bool GoFundraiseRequired { get; set; }
        public string GoFundraiseCharityName { get; set; }
        public decimal? GoFundraiseCharityId { get; set; }

        /// <summary>
        /// Charity options for GoFundraise, present on this model but not on
        /// RacerRegistrationModel.
        /// </summary>
        public List<GoFundraiseCharityModel> GoFundraiseCharities { get; set; } = new List<GoFundraiseCharityModel>() { };

    }
}

/*
 * One participant's registration as exchanged in JSON: which event, day, race and product,
 * personal and contact details, emergency contact, team choice, subscription, donation and add-on
 * selections, demographic answers and fundraising options. Every property carries an explicit
 * camelCase JSON name, so renaming a C# property does not change the payload. The list properties
 * start empty, so a new instance or a payload that omits them still yields empty lists instead of
 * null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.Questions;

namespace PeldaNia.Domain.Models.Registration
{
    public class RacerRegistrationModel
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        /// <summary>
        /// A single validation flag, whereas RacerRegistrationUiModel tracks validation separately
        /// for each step and section.
        /// </summary>
        [JsonPropertyName("isValidated")]
        public bool IsValidated { get; set; }

        [JsonPropertyName("registerFor")]
        public RegistrationFor RegisterFor { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        [JsonPropertyName("dayId")]
        public int DayId { get; set; }

        [JsonPropertyName("raceId")]
        public int RaceId { get; set; }

        /// <summary>
        /// EventProductId is nullable while ProductId is a plain int, so a payload that omits
        /// productId leaves it at 0 rather than null.
        /// </summary>
        [JsonPropertyName("eventProductId")]
        public int? EventProductId { get; set; }

        [JsonPropertyName("productId")]
        public int ProductId { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }

        [JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [JsonPropertyName("lastName")]
        public string LastName { get; set; }

        [JsonPropertyName("participantEmail")]
        public string ParticipantEmail { get; set; }

        [JsonPropertyName("signedWaiverInitials")]
        public string SignedWaiverInitials { get; set; }

        [JsonPropertyName("mobilePhoneCountryCode")]
        public string MobilePhoneCountryCode { get; set; }

        [JsonPropertyName("mobilePhoneNumber")]
        public string MobilePhoneNumber { get; set; }

        /// <summary>
        /// Gender and GenderId are two separate nullable ints; nothing here keeps them in step, and
        /// either may be null.
        /// </summary>
        [JsonPropertyName("gender")]
        public int? Gender { get; set; }

        [JsonPropertyName("genderId")]
        public int? GenderId { get; set; }

        /// <summary>
        /// Date of birth arrives as three separate strings, not a DateTime, so no date check
        /// happens during deserialization; a value such as month "13" passes through unchanged.
        /// </summary>
        [JsonPropertyName("dobMonth")]
        public string DobMonth { get; set; }

        [JsonPropertyName("dobDay")]
        public string DobDay { get; set; }

        [JsonPropertyName("dobYear")]
        public string DobYear { get; set; }

        [JsonPropertyName("dobRaceDay")]
        public string DobRaceDay { get; set; }

        [JsonPropertyName("street1")]
        public string Street1 { get; set; }

        [JsonPropertyName("street2")]
        public string Street2 { get; set; }

        [JsonPropertyName("city")]
        public string City { get; set; }

        [JsonPropertyName("state")]
        public string State { get; set; }

        [JsonPropertyName("zip")]
        public string Zip { get; set; }

        /// <summary>
        /// Location and phone fields come in pairs of a text value and a nullable id (State and
        /// StateId, CountryCode and CountryCodeId, and the phone country codes); both halves are
        /// stored independently.
        /// </summary>
        [JsonPropertyName("countryCode")]
        public string CountryCode { get; set; }

        [JsonPropertyName("emergencyFirstName")]
        public string EmergencyFirstName { get; set; }

        [JsonPropertyName("emergencyLastName")]
        public string EmergencyLastName { get; set; }

        [JsonPropertyName("emergencyRelation")]
        public string EmergencyRelation { get; set; }

        [JsonPropertyName("emergencyPhoneNumber")]
        public string EmergencyPhoneNumber { get; set; }

        [JsonPropertyName("mobilePhoneCountryCodeId")]
        public int? MobilePhoneCountryCodeId { get; set; }

        [JsonPropertyName("stateId")]
        public int? StateId { get; set; }

        [JsonPropertyName("countryCodeId")]
        public int? CountryCodeId { get; set; }

        [JsonPropertyName("emergencyPhoneCountryCode")]
        public string EmergencyPhoneCountryCode { get; set; }

        [JsonPropertyName("emergencyPhoneCountryCodeId")]
        public int? EmergencyPhoneCountryCodeId { get; set; }

        [JsonPropertyName("referralCode")]
        public string ReferralCode { get; set; }

        /// <summary>
        /// Team fields: TeamsActionIndex, TeamId and the created-team ids are plain ints, so unset
        /// values read as 0; the created-team password sits beside the CreatedTeamPasswordEnabled
        /// flag.
        /// </summary>
        [JsonPropertyName("enableTeams")]
        public bool EnableTeams { get; set; }

        [JsonPropertyName("teamsActionIndex")]
        public int TeamsActionIndex { get; set; }

        [JsonPropertyName("teamId")]
        public int TeamId { get; set; }

        [JsonPropertyName("teamName")]
        public string TeamName { get; set; }

        [JsonPropertyName("createdTeamName")]
        public string CreatedTeamName { get; set; }

        [JsonPropertyName("createdTeamPasswordEnabled")]
        public bool CreatedTeamPasswordEnabled { get; set; }

        [JsonPropertyName("createdTeamPassword")]
        public string CreatedTeamPassword { get; set; }

        [JsonPropertyName("createdTeamCategoryId")]
        public int CreatedTeamCategoryId { get; set; }

        [JsonPropertyName("createdTeamCategoryName")]
        public string CreatedTeamCategoryName { get; set; }

        [JsonPropertyName("createdTeamEventId")]
        public int CreatedTeamEventId { get; set; }

        /// <summary>
        /// The subscription product and payment count are nullable here, so having no subscription
        /// can be sent as null; RacerRegistrationUiModel holds the same two as plain ints.
        /// </summary>
        [JsonPropertyName("subscriptionProductId")]
        public int? SubscriptionProductId { get; set; }

        [JsonPropertyName("subscriptionNumPayments")]
        public int? SubscriptionNumPayments { get; set; }

        [JsonPropertyName("enableDonations")]
        public bool EnableDonations { get; set; }

        [JsonPropertyName("enableAddons")]
        public bool EnableAddons { get; set; }

        [JsonPropertyName("selectedDistance")]
        public string? SelectedDistance { get; set; }

        /// <summary>
        /// Price and fees are nullable decimals, so a race can be represented without a price
        /// rather than with a zero.
        /// </summary>
        [JsonPropertyName("racePrice")]
        public decimal? RacePrice { get; set; }

        [JsonPropertyName("raceFees")]
        public decimal? RaceFees { get; set; }

        [JsonPropertyName("isLoadedRunner")]
        public bool IsLoadedRunner { get; set; }

        [JsonPropertyName("charities")]
        public List<CharityRegistrationModel> Charities { get; set; } = new List<CharityRegistrationModel> { };

        [JsonPropertyName("addons")]
        public List<AddonRegistrationModel> Addons { get; set; } = new List<AddonRegistrationModel> { };

        /// <summary>
        /// The purchased lists sit beside the offered Charities and Addons lists and use the same
        /// element types.
        /// </summary>
        [JsonPropertyName("purchasedCharities")]
        public List<CharityRegistrationModel> PurchasedCharities { get; set; } = new List<CharityRegistrationModel> { };

        [JsonPropertyName("purchasedAddons")]
        public List<AddonRegistrationModel> PurchasedAddons { get; set; } = new List<AddonRegistrationModel> { };

        [JsonPropertyName("demographicResponses")]
        public List<QuestionAnswerResponseModel> DemographicResponses { get; set; } = new List<QuestionAnswerResponseModel> { };

        [JsonPropertyName("enableGoFundraise")]
        public bool EnableGoFundraise { get; set; }

        [JsonPropertyName("goFundraiseRequired")]
        public bool GoFundraiseRequired { get; set; }

        [JsonPropertyName("goFundraiseCharityName")]
        public string GoFundraiseCharityName { get; set; }

        /// <summary>
        /// Stored as a nullable decimal rather than an int, and kept as received with no range
        /// check.
        /// </summary>
        [JsonPropertyName("goFundraiseCharityId")]
        public decimal? GoFundraiseCharityId { get; set; }
    }
}

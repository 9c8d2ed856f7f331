/*
 * Holds the per-racer registration data shared by racer models: name, birth date, age, gender,
 * contact and emergency details, waiver initials, bib, notes and status. Email and EmailOverride
 * are checked by EmailAddress attributes, and those checks run only when data-annotation
 * validation is invoked. Race, RaceDay and User start as empty instances.
 */
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.User;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseEventRaceRacersModel
    {
        public int Id { get; set; }
        public string SignedWaiverInitials { get; set; }
        public string EmergencyFirstName { get; set; }
        public string EmergencyLastName { get; set; }
        public string EmergencyRelation { get; set; }
        public string EmergencyPhoneCountryCode { get; set; }
        public int EmergencyPhoneCountryCodeId { get; set; }
        public string EmergencyPhoneNumber { get; set; }

        /// <summary>
        /// EmailAddressAttribute treats null as valid, so an absent override passes and only a
        /// malformed one fails.
        /// </summary>
        [EmailAddress(ErrorMessage = "Invalid Email Address")]
        public string EmailOverride { get; set; }
        public bool IsDisabled { get; set; }
        public string Notes { get; set; }
        public RecordStatusModel RecordStatus { get; set; }
        /// <summary>
        /// Bib and Age are nullable, so an unassigned bib or an unknown age is null rather than 0.
        /// </summary>
        public int? Bib { get; set; }
        public bool IsOffline { get; set; }
        public DateTime TimestampUtc { get; set; }
        public DateTime? Dob { get; set; }
        public int? Age { get; set; }
        public UserGenderModel Gender { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        [EmailAddress(ErrorMessage = "Invalid Email Address")]
        public string Email { get; set; }

        /// <summary>
        /// These three properties each hold a single object even though their JSON names are
        /// plural, so the matching JSON value must be an object and not an array.
        /// </summary>
        [JsonPropertyName("races")]
        public ERRRaceModel Race { get; set; } = new ERRRaceModel();
        [JsonPropertyName("racedays")]
        public EventDayModel RaceDay { get; set; } = new EventDayModel();
        [JsonPropertyName("users")]
        public ERRUserModel User { get; set; } = new ERRUserModel();
    }
}

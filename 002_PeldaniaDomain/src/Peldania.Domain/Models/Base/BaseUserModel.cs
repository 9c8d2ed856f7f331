/*
 * Holds core user identity and contact fields along with data-annotation rules. First name, last
 * name and email are required. Both email fields must be well formed when validation runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseUserModel
    {
        public Guid Oid { get; set; }

        [Required(ErrorMessage = "First Name is required."), JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Last Name is required."), JsonPropertyName("lastName")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Email is required."), EmailAddress(ErrorMessage = "Email is not formatted properly."), JsonPropertyName("email")]
        public string Email { get; set; }

        /// <summary>
        /// This field is not marked Required, and EmailAddressAttribute treats null as valid, so a
        /// missing care-of email passes and only a malformed one fails.
        /// </summary>
        [EmailAddress(ErrorMessage = "Email is not formatted properly.")]
        public string CareOfEmail { get; set; }

        public bool IsMinor { get; set; }

        public DateTime? Dob { get; set; }

        public int? PhoneCountryCodeId { get; set; }

        public string CountryCode { get; set; }

        public string PhoneNumber { get; set; }
        public string ExtCustomerId { get; set; }
    }
}

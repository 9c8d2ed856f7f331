/*
 * A whole registration: a format version, a UTC timestamp, the user's email, multi-registration
 * flags, a referral code, promo codes and one RacerRegistrationUiModel per participant.
 */
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Donations;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Registration
{
    public class RegistrationModel
    {
        public int Vesion { get; set; }
        public DateTime TimestampUtc { get; set; }


        public string UserEmail { get; set; }
        public bool IsMultiRegistration { get; set; }
        public bool IsMultiSelfRegistration { get; set; }
        public string ReferralCode { get; set; }

        /// <summary>
        /// Both lists start empty, so a registration with no promo codes or participants holds
        /// empty lists, not null.
        /// </summary>
        public List<string> PromoCodes { get; set; } = new List<string> { };
        public List<RacerRegistrationUiModel> Participants { get; set; } = new List<RacerRegistrationUiModel> { };

    }
}

/*
 * Carries a charity donation chosen during registration: the charity id and name, the amount, whom
 * it is on behalf of and an alternate name.
 */
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.User;
using PeldaNia.Domain.Models.EventRaceRacers;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Donations
{
    public class CharityRegistrationModel
    {
        [JsonPropertyName("charityId")]
        public int CharityId { get; set; }

        [JsonPropertyName("charityName")]
        public string CharityName { get; set; }
     
        [JsonPropertyName("donationAmount")]
        public decimal DonationAmount { get; set; }
      
        [JsonPropertyName("donationOnBehalfOf")]
        public string DonationOnBehalfOf { get; set; }
      
        [JsonPropertyName("otherBehalfName")]
        public string OtherBehalfName { get; set; }
                /// <summary>
                /// Maps int keys to on/off flags and starts empty. It has no JsonPropertyName, and
                /// System.Text.Json writes its int keys as JSON string property names.
                /// </summary>
                public Dictionary<int,bool> DonationsToggle { get; set; } = new Dictionary<int, bool>();
            
        }
}

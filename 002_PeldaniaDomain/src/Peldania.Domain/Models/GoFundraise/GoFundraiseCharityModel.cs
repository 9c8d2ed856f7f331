/*
 * Describes one charity for JSON by id, name and image path; the id is a decimal, not an int.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.GoFundraise
{
    public class GoFundraiseCharityModel
    {
        /// <summary>
        /// GoFundRaise Beneficiary Id
        /// </summary>
        [JsonPropertyName("id")]
        public decimal Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("imagePath")]
        public string ImagePath { get; set; }
    }
}

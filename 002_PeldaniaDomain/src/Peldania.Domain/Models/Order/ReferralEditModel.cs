/*
 * Extends the base referral fields with the JSON id of an existing referral.
 */
using PeldaNia.Domain.Models.Base;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Order
{
    public class ReferralEditModel : BaseReferralModel
    {
        #region json
        [JsonPropertyName("id")]
        public int Id { get; set; }
        #endregion
    }
}

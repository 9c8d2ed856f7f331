/*
 * Extends a user with an optional address list and gender, both nullable and left null until set,
 * serialized as addresses and gender.
 */
using PeldaNia.Domain.Models.User;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventRaceRacers
{
    public class ERRUserModel : UserModel
    {
        #region json
        [JsonPropertyName("addresses")]
        public List<UserAddressModel>? Addresses { get; set; }

        [JsonPropertyName("gender")]
        public UserGenderModel? Gender { get; set; }
        #endregion
    }
}

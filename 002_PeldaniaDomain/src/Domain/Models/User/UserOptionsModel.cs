/*
 * Bundles the gender, state or province and country code lookups into one JSON object. None of the
 * three has a default, so each may be null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.User;

public class UserOptionsModel {
  [JsonPropertyName("genders")]
  public IEnumerable<UserGenderModel> Genders { get; set; }
  [JsonPropertyName("statesProvinces")]
  public IEnumerable<StateProvinceModel> StatesProvinces { get; set; }
  [JsonPropertyName("countryCodes")]
  public IEnumerable<CountryCodeModel> CountryCodes { get; set; }
}

/*
 * Describes one country: ISO two- and three-letter codes, raw and display names, an optional
 * numeric code and a required phone dialling code, all under camelCase JSON names.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.User;

public class CountryCodeModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
  [JsonPropertyName("iso")]
  public string ISO { get; set; }
  [JsonPropertyName("name")]
  public string Name { get; set; }
  [JsonPropertyName("niceName")]
  public string NiceName { get; set; }
  [JsonPropertyName("iso3")]
  public string ISO3 { get; set; }
  [JsonPropertyName("numCode")]
  public int? NumCode { get; set; }
  [JsonPropertyName("phoneCode")]
  public int PhoneCode { get; set; }
}

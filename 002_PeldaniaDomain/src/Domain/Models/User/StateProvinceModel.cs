/*
 * Describes one state or province by id, full name and abbreviation, under camelCase JSON names.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.User;

public class StateProvinceModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
  [JsonPropertyName("name")]
  public string Name { get; set; }
  [JsonPropertyName("abbreviation")]
  public string Abbreviation { get; set; }
}

/*
 * Holds team feature switches plus the CaptainAltString text. The switches are all false by
 * default, so a JSON payload that omits one leaves it off when deserialized.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Teams;

public class TeamsConfigModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
  [JsonPropertyName("enableTeams")]
  public bool EnableTeams { get; set; } = false;
  [JsonPropertyName("enablePassword")]
  public bool EnablePassword { get; set; } = false;
  [JsonPropertyName("captainAltString")]
  public string CaptainAltString { get; set; }
  [JsonPropertyName("showMemberNames")]
  public bool ShowMemberNames { get; set; } = false;
  [JsonPropertyName("showMemberAges")]
  public bool ShowMemberAges { get; set; } = false;
  [JsonPropertyName("isKiosk")]
  public bool IsKiosk { get; set; } = false;
}

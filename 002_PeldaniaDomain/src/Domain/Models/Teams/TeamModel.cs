/*
 * Describes one team: its name, the captain's names, email and racer id, an optional password
 * gate, and links to category, event and event day, both as objects and as keys. CategoryId and
 * EventDayId are nullable, while EventId is required. Racers starts as an empty list.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Teams;

public class TeamModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
  [JsonPropertyName("teamName")]
  public string TeamName { get; set; }
  [JsonPropertyName("captainFirstName")]
  public string CaptainFirstName { get; set; }
  [JsonPropertyName("captainLastName")]
  public string CaptainLastName { get; set; }
  [JsonPropertyName("captainEmail")]
  public string CaptainEmail { get; set; }
  [JsonPropertyName("captainRacerId")]
  public string CaptainRacerId { get; set; }
  [JsonPropertyName("enablePassword")]
  public bool EnablePassword { get; set; }
  [JsonPropertyName("password")]
  public string Password { get; set; }
  [JsonPropertyName("category")]
  public TeamCategoryModel Category { get; set; }
  [JsonPropertyName("event")]
  public EventModel Event { get; set; }
  [JsonPropertyName("eventDay")]
  public EventDayModel EventDay { get; set; }
  [JsonPropertyName("categoryId")]
  public int? CategoryId { get; set; }
  [JsonPropertyName("eventId")]
  public int EventId { get; set; }
  [JsonPropertyName("eventDayId")]
  public int? EventDayId { get; set; }
  /// <summary>
  /// IsDisabled has no JsonPropertyName, so System.Text.Json uses the property name as written
  /// unless the serializer options apply a naming policy.
  /// </summary>
  public bool IsDisabled { get; set; }
  [JsonPropertyName("racers")]
  public List<TeamRacerModel> Racers { get; set; } = new List<TeamRacerModel>();
}

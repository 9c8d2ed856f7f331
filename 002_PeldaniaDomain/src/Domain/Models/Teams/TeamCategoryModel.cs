/*
 * Groups teams under a named category linked to an event. Attributes fix camelCase JSON names, and
 * Teams starts as an empty list so callers can add to it without a null check.
 */
using PeldaNia.Domain.Models.Event;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Teams;

public class TeamCategoryModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
  [JsonPropertyName("categoryName")]
  public string CategoryName { get; set; }
  [JsonPropertyName("categoryDesc")]
  public string CategoryDesc { get; set; }
  [JsonPropertyName("event")]
  public EventModel Event { get; set; }
  [JsonPropertyName("teams")]
  public List<TeamModel> Teams { get; set; } = new List<TeamModel>();
}

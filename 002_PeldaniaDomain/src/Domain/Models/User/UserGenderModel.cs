/*
 * Pairs a gender option's id with its display name for JSON.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.User;

public class UserGenderModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
  [JsonPropertyName("name")]
  public string Name { get; set; }
}

/*
 * Adds a JSON-named id to the inherited base address fields.
 */
using PeldaNia.Domain.Models.Base;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.User;

public class UserAddressModel : BaseUserAddressModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
}

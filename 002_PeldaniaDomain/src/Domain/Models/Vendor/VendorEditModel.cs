/*
 * Adds a JSON-named id to the inherited base vendor fields.
 */
using PeldaNia.Domain.Models.Base;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Vendor;

public class VendorEditModel : BaseVendorModel {
  [JsonPropertyName("id")]
  public int Id { get; set; }
}

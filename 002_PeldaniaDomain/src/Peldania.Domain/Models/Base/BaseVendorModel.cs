/*
 * Shared base holding only a vendor name, serialized as name.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Base
{
    public class BaseVendorModel
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
    }
}

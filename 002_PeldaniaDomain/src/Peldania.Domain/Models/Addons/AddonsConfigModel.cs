/*
 * Holds two JSON flags, enableAddons and isKiosk; each is false when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class AddonsConfigModel
    {
        [JsonPropertyName("enableAddons")]
        public bool EnableAddons { get; set; }

        [JsonPropertyName("isKiosk")]
        public bool IsKiosk { get; set; }
    }
}

/*
 * Holds two JSON flags, enableQuestions and isKiosk; each is false when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class QuestionsConfigModel
    {
        [JsonPropertyName("enableQuestions")]
        public bool EnableQuestions { get; set; }

        [JsonPropertyName("isKiosk")]
        public bool IsKiosk { get; set; }
    }
}

/*
 * Holds an event's MailChimp settings: an on/off flag that defaults to false, plus the API key and
 * list id, which have no initializer and so start null.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.MailChimp
{
    public class MailChimpConfigModel
    {
        #region json
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("enableMailChimp")]
        public bool EnableMailChimp { get; set; } = false;
        [JsonPropertyName("apiKey")]
        public string ApiKey { get; set; }
        [JsonPropertyName("listId")]
        public string ListId { get; set; }
        #endregion
    }
}

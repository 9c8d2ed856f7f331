/*
 * Describes a stored file apart from its content: owner uid, file id, optional reference and name,
 * content type, size, ETag and upload time. The JSON names apply under System.Text.Json only; the
 * local repository serializes this model with Newtonsoft, which uses the property names.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PeldaNia.FileStorage.Models
{
    public class FileMetadataModel
    {
        [Required]
        [JsonPropertyName("fid")]
        public string Fid { get; set; }

        [JsonPropertyName("uid")]
        public Guid Uid { get; set; }

        [JsonPropertyName("reference")]
        public string? Reference { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("contentType")]
        public string? ContentType { get; set; }

        [JsonPropertyName("size")]
        public long Size { get; set; }

        [JsonPropertyName("etag")]
        public string? ETag { get; set; }

        [JsonPropertyName("uploaded")]
        public DateTime UploadedDateTimeUtc { get; set; }
    }
}

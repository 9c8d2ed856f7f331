/*
 * Pairs a content stream with its metadata; Metadata starts as an empty instance so repositories
 * can fill its fields directly.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.FileStorage.Models
{
    public class FileObjectModel
    {
        [JsonPropertyName("blob")]
        public Stream Blob { get; set; }

        [JsonPropertyName("metadata")]
        public FileMetadataModel Metadata { get; set; } = new FileMetadataModel();
    }
}

/*
 * Editable race that adds a JSON id and exposes itself as a file bucket: its uid, its own id as
 * owner and a fixed EventConfig bucket kind.
 */
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.FileStorage;
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Race
{
    public class RaceEditModel : BaseRaceModel, IFileBucket
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        public Guid? FileBucketUid { get; set; }

        public Guid? GetUid() => FileBucketUid;
        public int GetOwnerId() => Id;
        public FileBucketKind GetBucketKind() => FileBucketKind.EventConfig;
    }
}

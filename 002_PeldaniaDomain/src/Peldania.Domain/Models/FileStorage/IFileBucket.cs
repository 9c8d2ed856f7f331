/*
 * Identifies a file bucket by optional Guid, owner id and kind.
 */
using System;

namespace PeldaNia.Domain.Models.FileStorage
{
    public interface IFileBucket
    {
        Guid? GetUid();
        int GetOwnerId();
        FileBucketKind GetBucketKind();
    }
}

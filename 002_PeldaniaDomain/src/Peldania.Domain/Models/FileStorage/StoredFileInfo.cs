/*
 * Describes a stored file by its metadata, file Uri and thumbnail Uri. The deferred variant adds a
 * SaveAsync delegate that takes a TBucket and returns a StoredFileInfo service result.
 */
using PeldaNia.FileStorage.Models;
using PeldaNia.Domain.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace PeldaNia.Domain.Models.FileStorage
{
    public class StoredFileInfo
    {
        public FileMetadataModel Metadata { get; set; } = default!;
        public Uri FileUri { get; set; } = default!;
        public Uri ThumbnailUri { get; set; } = default!;
    }

    public class StoredFileInfoDeferred<TBucket> : StoredFileInfo
    {
        public Func<TBucket, Task<IServiceResult<StoredFileInfo>>> SaveAsync { get; set; } = default!;
    }
}

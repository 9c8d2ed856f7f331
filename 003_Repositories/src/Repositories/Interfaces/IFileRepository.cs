/*
 * Storage backend contract that AddFileStorage registers as a singleton, with a local or an Azure
 * implementation picked by ProviderType. Each file is addressed by a bucket Guid plus a file id,
 * and thumbnails, metadata, deletion and URIs use the same pair. Paged listing takes only the
 * Guid. The nullable results allow a lookup to return null instead of a value.
 */
using PeldaNia.FileStorage.Helpers;
using PeldaNia.FileStorage.Models;

namespace PeldaNia.FileStorage.Repositories.Interfaces
{
    public interface IFileRepository
    {
        Task<bool> ExistsAsync(Guid uid, string fid);

        Task AddOrUpdateFileAsync(FileObjectModel fileObject);

        Task AddOrUpdateThumbnailForFileAsync(Guid uid, string fid);

        Task<FileObjectModel?> GetFileAsync(Guid uid, string fid);

        Task<FileObjectModel?> GetThumbnailAsync(Guid uid, string fid);

        Task<FileMetadataModel?> GetFileMetadataAsync(Guid uid, string fid);

        Task<PagedList<FileMetadataModel>?> GetFilesAsync(Guid uid, PagingParameters? pagingParameters);

        Task DeleteFileAsync(Guid uid, string fid);

        Uri GetFileUri(Guid uid, string fid);

        Uri GetFileThumbnailUri(Guid uid, string fid);
    }
}

/*
 * Declares file storage keyed by an owner Guid and a file id. It covers paged listing, fetching a
 * file or its thumbnail, reading metadata and file info, saving now or deferred, deleting, and
 * building file and thumbnail URIs. The async members return IServiceResult wrappers, while the
 * URI builders return a Uri directly.
 */
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.FileStorage.Helpers;
using PeldaNia.FileStorage.Models;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace PeldaNia.Domain.Services.Interfaces;

public interface IFileStorageService {
  Task<IServiceResult<PagedList<StoredFileInfo>>> ListFilesAsync(Guid uid, PagingParameters pagingParameters);
  Task<IServiceResult<FileObjectModel>> FetchFileAsync(Guid uid, string fid);
  Task<IServiceResult<FileObjectModel>> FetchThumbnailAsync(Guid uid, string fid);
  Task<IServiceResult<FileMetadataModel>> GetMetadaAsync(Guid uid, string fid);
  Task<IServiceResult<StoredFileInfo>> GetFileInfoAsync(Guid uid, string fid);
  /// <summary>
  /// Unlike the other members, this one takes a bucket object rather than an owner Guid.
  /// </summary>
  Task<IServiceResult<StoredFileInfo>> SaveFileAsync<TBucket>(TBucket bucket, string fid, IFormFile file, bool protect) where TBucket : IFileBucket;
  /// <summary>
  /// This is synchronous; its result type comes from the bucket type, yet it receives only the
  /// owner Guid.
  /// </summary>
  IServiceResult<StoredFileInfoDeferred<TBucket>> SaveFileDeferred<TBucket>(Guid uid, string fid, IFormFile file, bool protect) where TBucket : IFileBucket;
  Task<IServiceResult> DeleteFileAsync(Guid uid, string fid);
  Uri GetFileUri(Guid uid, string fid);
  Uri GetThumbnailUri(Guid uid, string fid);
}

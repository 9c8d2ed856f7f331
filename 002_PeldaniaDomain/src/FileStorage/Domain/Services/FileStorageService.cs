/*
 * Manages stored files addressed by a bucket Guid (uid) and a file id (fid): listing pages of
 * them, fetching content, thumbnails and metadata, saving uploads and deleting. Each public async
 * method catches every exception and returns it inside a ServiceResult instead of throwing, so
 * callers must check HasError. Saves go through AddOrUpdateFileAsync, which streams the upload to
 * the repository, may add a thumbnail and returns the metadata with URIs. SaveFileDeferred checks
 * the input and builds metadata at once, but stores nothing until the caller invokes the returned
 * SaveAsync with a bucket whose uid matches.
 */
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Services.Interfaces;
using PeldaNia.FileStorage.Helpers;
using PeldaNia.FileStorage.Models;
using PeldaNia.FileStorage.Repositories;
using PeldaNia.FileStorage.Repositories.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PeldaNia.Domain.Services;

internal class FileStorageService : IFileStorageService {
  private readonly IFileRepository _repository;
  private readonly ThumbnailSettings _thumbnailSettings;
  private readonly FileStorageSettings _storageSettings;

  /// <summary>
  /// Option values are read once here and kept for the life of this instance.
  /// </summary>
  public FileStorageService(IFileRepository repository, IOptions<ThumbnailSettings> thumbnailSettings, IOptions<FileStorageSettings> storageSettings) {
    _repository = repository;
    _thumbnailSettings = thumbnailSettings.Value;
    _storageSettings = storageSettings.Value;
  }

  public async Task<IServiceResult<PagedList<StoredFileInfo>>> ListFilesAsync(Guid uid, PagingParameters pagingParameters) {
    try {
      var files = await _repository.GetFilesAsync(uid, pagingParameters);
      // A null page from the repository becomes an empty page with total 0, page 1 and size 0, not
      // an error.
      if (files == null) return new ServiceResult<PagedList<StoredFileInfo>>(new PagedList<StoredFileInfo>(new List<StoredFileInfo>(), 0, 1, 0));
      // Each metadata record is paired with its file and thumbnail URIs. The total count comes
      // from the repository, while the page number and size echo the request.
      var items = files.Select(c => new StoredFileInfo() {
        Metadata = c,
        FileUri = GetFileUri(c.Uid, c.Fid),
        ThumbnailUri = GetThumbnailUri(c.Uid, c.Fid)
      }).ToList();

      return new ServiceResult<PagedList<StoredFileInfo>>(new PagedList<StoredFileInfo>(items, files.TotalCount, pagingParameters.PageNumber, pagingParameters.PageSize));

    }
    catch (Exception ex) {
      return new ServiceResult<PagedList<StoredFileInfo>>(null, ex);
    }
  }

  public async Task<IServiceResult<FileObjectModel>> FetchFileAsync(Guid uid, string fid) {
    try {
      // Existence is checked first, so a missing file is reported as a FileNotFoundException whose
      // message is the fid.
      if (!await _repository.ExistsAsync(uid, fid)) return new ServiceResult<FileObjectModel>(null, new FileNotFoundException(fid));
      return new ServiceResult<FileObjectModel>(await _repository.GetFileAsync(uid, fid));
    }
    catch (Exception ex) {
      return new ServiceResult<FileObjectModel>(null, ex);
    }
  }

  public async Task<IServiceResult<FileObjectModel>> FetchThumbnailAsync(Guid uid, string fid) {
    try {
      if (!await _repository.ExistsAsync(uid, fid)) return new ServiceResult<FileObjectModel>(null, new FileNotFoundException(fid));
      var thumbnail = await _repository.GetThumbnailAsync(uid, fid);
      // A file can exist without a thumbnail; that case also reports a FileNotFoundException
      // carrying the fid.
      if (thumbnail == null) return new ServiceResult<FileObjectModel>(null, new FileNotFoundException(fid));
      return new ServiceResult<FileObjectModel>(thumbnail);
    }
    catch (Exception ex) {
      return new ServiceResult<FileObjectModel>(null, ex);
    }
  }

  /// <summary>
  /// The two not-found cases differ by exception type: KeyNotFoundException when the file exists
  /// but has no metadata, FileNotFoundException when it does not exist. Both also carry their text
  /// as Message.
  /// </summary>
  public async Task<IServiceResult<FileMetadataModel>> GetMetadaAsync(Guid uid, string fid) {
    try {

      if (await _repository.ExistsAsync(uid, fid)) {
        var metadata = await _repository.GetFileMetadataAsync(uid, fid);
        if (metadata == null) {
          string msg = $"No file found for UID: {uid}, FID: {fid}";
          return new ServiceResult<FileMetadataModel>(null, new KeyNotFoundException(msg), message: msg);
        }
        return new ServiceResult<FileMetadataModel>(metadata);
      }

      string msg2 = $"No file found for UID: {uid}, FID: {fid}";
      return new ServiceResult<FileMetadataModel>(null, new FileNotFoundException(msg2), message: msg2);
    }
    catch (Exception ex) {
      return new ServiceResult<FileMetadataModel>(null, ex);
    }
  }
  /// <summary>
  /// Runs the same checks as GetMetadaAsync, but returns a found record together with its file and
  /// thumbnail URIs.
  /// </summary>
  public async Task<IServiceResult<StoredFileInfo>> GetFileInfoAsync(Guid uid, string fid) {
    try {

      if (await _repository.ExistsAsync(uid, fid)) {
        var metadata = await _repository.GetFileMetadataAsync(uid, fid);
        if (metadata == null) {
          string msg = $"No file found for UID: {uid}, FID: {fid}";
          return new ServiceResult<StoredFileInfo>(null, new KeyNotFoundException(msg), message: msg);
        }
        return new ServiceResult<StoredFileInfo>(new StoredFileInfo() {
          Metadata = metadata,
          FileUri = GetFileUri(uid, fid),
          ThumbnailUri = GetThumbnailUri(uid, fid)
        });
      }

      string msg2 = $"No file found for UID: {uid}, FID: {fid}";
      return new ServiceResult<StoredFileInfo>(null, new FileNotFoundException(msg2), message: msg2);
    }
    catch (Exception ex) {
      return new ServiceResult<StoredFileInfo>(null, ex);
    }
  }


  public async Task<IServiceResult<StoredFileInfo>> SaveFileAsync<TBucket>(TBucket bucket, string fid, IFormFile file, bool protect) where TBucket : IFileBucket {

    try {


      // A fid containing any invalid file-name character or a space is refused, for example "a b"
      // or "a/b". The check runs before lowercasing, and a null fid or file throws here and comes
      // back through the catch.
      if (fid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fid.IndexOf(" ") >= 0) {
        return new ServiceResult<StoredFileInfo>(null, new Exception("fid has invalid characters. Please see https://en.wikipedia.org/wiki/Filename#Reserved_characters_and_words"));
      }

      // Size is compared with the configured byte limit, so a file exactly at the limit is
      // accepted. The error's text doubles as the result message.
      if (file.Length > _storageSettings.MaxFileUploadSizeInBytes) {
        var error = new FileLoadException("File too large");
        return new ServiceResult<StoredFileInfo>(null, error, error.Message);
      }

      var uid = bucket.GetUid();
      // Path.GetFileName drops any directory part the client sent, so "dir/photo.png" is stored as
      // "photo.png".
      var fileName = Path.GetFileName(file.FileName);

      // GetUid returns a nullable Guid; without a value there is no bucket to store the file in.
      if (uid == null) {
        return new ServiceResult<StoredFileInfo>(null, new Exception("No bucket UID."));
      }

      // Fid is lowercased, so "Photo" and "photo" address the same stored file. Reference records
      // the bucket kind and owner id; for example, kind X with owner 7 gives "X[7]".
      var metadata = new FileMetadataModel {
        Fid = fid.ToLower(),
        Uid = (Guid)uid,
        Name = fileName,
        ContentType = file.ContentType,
        Size = file.Length,
        Reference = $"{bucket.GetBucketKind()}[{bucket.GetOwnerId()}]",
        UploadedDateTimeUtc = DateTime.UtcNow
      };

      return new ServiceResult<StoredFileInfo>(await AddOrUpdateFileAsync(metadata, file, protect));
    }
    catch (Exception ex) {
      return new ServiceResult<StoredFileInfo>(null, ex);
    }
  }

  /// <summary>
  /// Performs the same fid and size checks synchronously and builds metadata without a Reference.
  /// It returns the URIs and a SaveAsync callback that does no storage work until it is called.
  /// </summary>
  public IServiceResult<StoredFileInfoDeferred<TBucket>> SaveFileDeferred<TBucket>(Guid uid, string fid, IFormFile file, bool protect) where TBucket : IFileBucket {
    try {
      if (fid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fid.IndexOf(" ") >= 0) {
        return new ServiceResult<StoredFileInfoDeferred<TBucket>>(null, new Exception("fid has invalid characters. Please see https://en.wikipedia.org/wiki/Filename#Reserved_characters_and_words"));
      }

      if (file.Length > _storageSettings.MaxFileUploadSizeInBytes) {
        var error = new FileLoadException("File too large");
        return new ServiceResult<StoredFileInfoDeferred<TBucket>>(null, error, error.Message);
      }

      var fileName = Path.GetFileName(file.FileName);
      var metadata = new FileMetadataModel {
        Fid = fid.ToLower(),
        Uid = uid,
        Name = fileName,
        ContentType = file.ContentType,
        Size = file.Length,
        UploadedDateTimeUtc = DateTime.UtcNow
      };

      var info = new StoredFileInfoDeferred<TBucket> {
        Metadata = metadata,
        FileUri = _repository.GetFileUri(uid, fid),
        ThumbnailUri = _repository.GetFileThumbnailUri(uid, fid),
        SaveAsync = async (bucket) => {
          var bucketUid = bucket.GetUid();
          if (bucketUid == null || uid != bucketUid) {
            return new ServiceResult<StoredFileInfo>(null, new Exception("Invalid bucket UID."));
          }

          metadata.Reference = $"{bucket.GetBucketKind()}[{bucket.GetOwnerId()}]";
          return new ServiceResult<StoredFileInfo>(await AddOrUpdateFileAsync(metadata, file, protect));
        }
      };
      return new ServiceResult<StoredFileInfoDeferred<TBucket>>(info);

    }
    catch (Exception ex) {
      return new ServiceResult<StoredFileInfoDeferred<TBucket>>(null, ex);

    }
  }

  public async Task<IServiceResult> DeleteFileAsync(Guid uid, string fid) {
    try {
      // Deleting a missing file reports a FileNotFoundException carrying the fid instead of
      // succeeding silently.
      if (await _repository.ExistsAsync(uid, fid)) {
        await _repository.DeleteFileAsync(uid, fid);
        return new ServiceResult();
      }

      return new ServiceResult(new FileNotFoundException(fid));
    }
    catch (Exception ex) {
      return new ServiceResult(ex);
    }
  }

  /// <summary>
  /// These only forward to the repository; no existence check is made here.
  /// </summary>
  public Uri GetFileUri(Guid uid, string fid) => _repository.GetFileUri(uid, fid);
  public Uri GetThumbnailUri(Guid uid, string fid) => _repository.GetFileThumbnailUri(uid, fid);

  /// <summary>
  /// Shared by both save paths. The upload stream is disposed as soon as the repository call
  /// finishes, and the thumbnail step receives only the uid and the lowercased fid, not the stream.
  /// </summary>
  private async Task<StoredFileInfo> AddOrUpdateFileAsync(FileMetadataModel metadata, IFormFile file, bool protect) {
    using (var fstream = file.OpenReadStream()) {
      await _repository.AddOrUpdateFileAsync(new FileObjectModel {
        Metadata = metadata,
        Blob = fstream
      });
    }

    // A thumbnail is made only when settings enable it and MimeTypeMap supports the content type.
    // Otherwise no thumbnail is written, yet a ThumbnailUri is still returned.
    if (_thumbnailSettings.GenerateThumbnailsForSupportedMedia && MimeTypeMap.IsSupportedMedia(metadata.ContentType)) {
      await _repository.AddOrUpdateThumbnailForFileAsync(metadata.Uid, metadata.Fid);
    }

    return new StoredFileInfo() {
      Metadata = metadata,
      FileUri = _repository.GetFileUri(metadata.Uid, metadata.Fid),
      ThumbnailUri = _repository.GetFileThumbnailUri(metadata.Uid, metadata.Fid)
    };
  }
}

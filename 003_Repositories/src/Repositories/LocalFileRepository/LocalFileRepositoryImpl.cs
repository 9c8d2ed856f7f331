/*
 * Stores each file in its own folder root/uid/fid, holding info.json with the metadata, blob with
 * the content and, once generated, thumb.png. Every path built from a fid goes through
 * GetFolderPath(uid, fid), which rejects ids that resolve outside the uid folder. A file exists
 * when its fid folder exists, so deletion removes the whole folder, thumbnail included. Reads
 * return a FileObjectModel whose metadata always comes from info.json and whose stream is an open
 * file the caller must dispose.
 */
using PeldaNia.FileStorage.Helpers;
using PeldaNia.FileStorage.Models;
using PeldaNia.FileStorage.Repositories.Interfaces;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace PeldaNia.FileStorage.Repositories
{
    internal class LocalFileRepositoryImpl : LocalFileRepository, IFileRepository
    {
        private const string metadataFileName = "info.json";
        private const string thumbnailFileName = "thumb.png";
        private const string blobFileName = "blob";

        private readonly ILocalFileRepositorySettings _settings;
        private readonly ThumbnailSettings _thumbnailSettings;


        public LocalFileRepositoryImpl(ILocalFileRepositorySettings settings, IOptions<ThumbnailSettings> thumbnailSettings)
        {
            _settings = settings;
            _thumbnailSettings = thumbnailSettings.Value;

            // Check ok
            if (!Directory.Exists(settings.FilePathRoot))
            {
                // The root must exist before construction; the repository only creates the uid and
                // fid folders beneath it.
                throw new Exception("Configured Path does not exists [" + settings.FilePathRoot + "]");
            }
        }

        public string ProviderName => "Local file system";

        public string ProviderType => providerType;

        public async Task<bool> ExistsAsync(Guid uid, string fid)
        {
            // A fid folder counts as an existing file even when its blob or info.json is missing.
            return Directory.Exists(GetFolderPath(uid, fid));
        }

        public async Task AddOrUpdateFileAsync(FileObjectModel fileObject)
        {
            if (fileObject == null ||
                fileObject.Metadata == null ||
                fileObject.Metadata.Uid == null ||
                fileObject.Blob == null)
                throw new ArgumentNullException();

            // Create folder path
            var folderPath = GetFolderPath(fileObject);
            // Also creates the uid folder, and succeeds when both exist, so an update reuses the
            // same folder.
            Directory.CreateDirectory(folderPath);

            // Write meta data
            var metadata = JsonConvert.SerializeObject(fileObject.Metadata, Formatting.None);
            // Newtonsoft ignores the JsonPropertyName attributes, so info.json uses the C#
            // property names; every read uses the same serializer and so matches.
            await File.WriteAllTextAsync(Path.Combine(folderPath, metadataFileName), metadata);

            // Write file
            using (var fileToWrite = File.Create(Path.Combine(folderPath, blobFileName)))
            {
                // Rewinding requires a seekable stream and writes the whole content whatever its
                // prior position; File.Create replaces any existing blob file.
                fileObject.Blob.Seek(0, SeekOrigin.Begin);
                fileObject.Blob.CopyTo(fileToWrite);
            }

            // The repository takes ownership of the caller's stream and disposes it after writing,
            // so callers must not reuse fileObject.Blob.
            fileObject.Blob.Dispose();
        }

        public async Task<FileObjectModel?> GetFileAsync(Guid uid, string fid)
        {
            return await GetFileAsync(uid, fid, blobFileName);
        }

        public async Task<FileObjectModel?> GetThumbnailAsync(Guid uid, string fid)
        {
            return await GetFileAsync(uid, fid, thumbnailFileName);
        }

        public async Task DeleteFileAsync(Guid uid, string fid)
        {
            if (await ExistsAsync(uid, fid))
            {
                // Recursive delete removes info.json, blob and thumb.png together.
                Directory.Delete(GetFolderPath(uid, fid), true);
            }
        }

        public async Task<PagedList<FileMetadataModel>?> GetFilesAsync(Guid uid, PagingParameters? pagingParameters)
        {
            // Set a default response for paging if user does not supply.
            if (pagingParameters == null)
                pagingParameters = new PagingParameters();

            // No files folder has been created, so no files to return
            if (!Directory.Exists(GetFolderPath(uid)))
                return null;

            List<FileMetadataModel> items = new List<FileMetadataModel>();

            // EnumerateDirectories is lazy: Count walks the folder once and the paging query walks
            // it again. An existing but empty uid folder gives an empty page, while a missing one
            // returns null.
            var query = Directory.EnumerateDirectories(GetFolderPath(uid));
            int count = query.Count();

            // PageSize 10 and PageNumber 3 skip 20 folders and take the next 10; count stays the
            // total for the uid.
            string[]? folders = query
                .Skip(pagingParameters.PageSize * (pagingParameters.PageNumber - 1))
                .Take(pagingParameters.PageSize).ToArray();

            List<Task<FileMetadataModel?>> tasks = new List<Task<FileMetadataModel?>>();

            Array.ForEach(folders, path =>
            {
                // Each folder's info.json is read concurrently; a folder without info.json makes
                // its task fail, and awaiting WhenAll rethrows that failure.
                tasks.Add(ReadFileMetadata(Path.Combine(path, metadataFileName)));
            });

            // WhenAll returns results in the order the tasks were added, so items keep folder
            // order.
            foreach (var item in await Task.WhenAll(tasks))
            {
                items.Add(item);
            }

            return new PagedList<FileMetadataModel>
                (items, count, pagingParameters.PageNumber, pagingParameters.PageSize);
        }

        public async Task<FileMetadataModel?> GetFileMetadataAsync(Guid uid, string fid)
        {
            if (!await ExistsAsync(uid, fid))
                return null;

            using (StreamReader r = new StreamReader(Path.Combine(GetFolderPath(uid, fid), metadataFileName)))
            {
                string json = await r.ReadToEndAsync();
                return JsonConvert.DeserializeObject<FileMetadataModel?>(json);
            }
        }

        public async Task AddOrUpdateThumbnailForFileAsync(Guid uid, string fid)
        {
            var file = await GetFileAsync(uid, fid);
            if (file == null)
                return;
            // Disposes the source file handle opened by GetFileAsync when the method ends.
            using var fileBlob = file.Blob;

            Thumbnail thumbnail = new Thumbnail(
                _thumbnailSettings.Width,
                _thumbnailSettings.Height,
                _thumbnailSettings.MakeSquareByCrop,
                _thumbnailSettings.PadColor);

            Stream? blob = null;

            if (MimeTypeMap.IsSupportedImage(file.Metadata.ContentType))
            {
                // FromImage returns null for unreadable or zero-sized images, and then nothing is
                // written.
                blob = thumbnail.FromImage(file.Blob);
            }
            else if (MimeTypeMap.IsSupportedVideo(file.Metadata.ContentType))
            {
                blob = thumbnail.FromVideo(file.Blob);
            }

            // File.Create truncates an existing thumb.png, so regenerating replaces it;
            // unsupported content types leave any previous thumbnail in place.
            if (blob != null)
            {
                using (blob)
                using (var fileToWrite = File.Create(Path.Combine(GetFolderPath(uid, fid), thumbnailFileName)))
                {
                    blob.Seek(0, SeekOrigin.Begin);
                    blob.CopyTo(fileToWrite);
                }
            }
        }

        public Uri GetFileUri(Guid uid, string fid)
        {
            // Resolves the content path against a URI built from the root folder.
            return new Uri(new Uri(_settings.FilePathRoot), GetFolderPath(uid, fid.ToLower()) + "/" + blobFileName);
        }

        public Uri GetFileThumbnailUri(Guid uid, string fid)
        {
            return new Uri(new Uri(_settings.FilePathRoot), GetFolderPath(uid, fid.ToLower()) + "/" + thumbnailFileName);
        }

        /// <summary>
        /// The fid is lowercased before the containment check and "blob" is appended with a forward
        /// slash.
        /// </summary>
        public string GetFilePath(Guid uid, string fid)
        {
            return GetFolderPath(uid, fid.ToLower()) + "/" + blobFileName;
        }

        public string GetThumbnailPath(Guid uid, string fid)
        {
            return GetFolderPath(uid, fid.ToLower()) + "/" + thumbnailFileName;
        }

        private async Task<FileMetadataModel?> ReadFileMetadata(string path)
        {
            // Reads one listed folder's info.json; a missing file throws rather than returning
            // null.
            using (StreamReader r = new StreamReader(path))
            {
                string json = await r.ReadToEndAsync();
                return JsonConvert.DeserializeObject<FileMetadataModel?>(json);
            }
        }

        private string GetFolderPath(Guid uid)
        {
            return Path.Combine(_settings.FilePathRoot, uid.ToString());
        }

        private string GetFolderPath(FileObjectModel fileObject)
        {
            return GetFolderPath(fileObject.Metadata.Uid, fileObject.Metadata.Fid);
        }

        private string GetFolderPath(Guid uid, string fid)
        {
            // Example with root /data: fid "a.png" resolves to /data/<uid>/a.png and passes;
            // "../x" resolves to /data/x and "." to the uid folder itself, which lacks the
            // trailing separator, so both throw ArgumentException. The ordinal comparison is
            // case-sensitive.
            var uidFolder = Path.GetFullPath(GetFolderPath(uid));
            var fullFolderPath = Path.GetFullPath(Path.Combine(uidFolder, fid));
            if (!fullFolderPath.StartsWith(uidFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new ArgumentException("Invalid file id [" + fid + "]", nameof(fid));

            // Returns the unnormalized combined path, which names the same folder the check
            // resolved.
            return Path.Combine(GetFolderPath(uid), fid);
        }

        private async Task<FileObjectModel?> GetFileAsync(Guid uid, string fid, string fileName)
        {
            // Returns null when the requested file is absent, such as a thumbnail never generated,
            // even though the fid folder exists.
            if (!File.Exists(Path.Combine(GetFolderPath(uid, fid), fileName)))
                return null;

            string folderPath = GetFolderPath(uid, fid);

            FileObjectModel fileObject = new FileObjectModel();

            // Get MetaData
            using (StreamReader r = new StreamReader(Path.Combine(folderPath, metadataFileName)))
            {
                string json = await r.ReadToEndAsync();
                // Metadata always comes from info.json, so a thumbnail read reports the original
                // file's name, size and content type rather than the PNG's.
                fileObject.Metadata = JsonConvert.DeserializeObject<FileMetadataModel>(json);
            }

            // Get Blob stream, position stays at start so can be directly read from
            fileObject.Blob = File.Open(Path.Combine(folderPath, fileName), FileMode.Open, FileAccess.Read, FileShare.Delete);
            // The file is opened read-only with FileShare.Delete so the folder can still be
            // deleted while a reader holds the stream; the caller must dispose it.
            fileObject.Blob.Position = 0;

            return fileObject;
        }
    }
}

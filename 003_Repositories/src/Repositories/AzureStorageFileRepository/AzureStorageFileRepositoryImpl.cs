/*
 * Stores files as block blobs in one Azure container, named uid/fid, with thumbnails under
 * uid/<thumbnails folder>/fid. Every blob operation first awaits AssertContainerReady, which
 * creates the container at most once per instance. Uploads write uid, fid, name, reference and
 * upload time into blob metadata, and reads rebuild FileMetadataModel from that metadata plus blob
 * properties. Thumbnails are made by downloading the file, rendering it through Thumbnail and
 * uploading the PNG with the source file's metadata. Listing a uid pages over the blobs directly
 * under its prefix.
 */
using PeldaNia.FileStorage.Helpers;
using PeldaNia.FileStorage.Models;
using PeldaNia.FileStorage.Repositories.Interfaces;
using Microsoft.Extensions.Options;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Globalization;
using System.Net;

namespace PeldaNia.FileStorage.Repositories
{
    internal class AzureStorageFileRepositoryImpl : AzureStorageFileRepository, IFileRepository
    {
        private readonly IAzureStorageFileRepositorySettings _settings;

        private readonly ThumbnailSettings _thumbnailSettings;

        /// <summary>
        /// Getting a container reference makes no service call, so a missing container is only
        /// dealt with later by AssertContainerReady.
        /// </summary>
        private readonly CloudStorageAccount _storageAccount;
        private readonly CloudBlobClient _blobClient;
        private readonly CloudBlobContainer _container;

        /// <summary>
        /// Set after the first successful CreateIfNotExistsAsync so later calls skip that round
        /// trip.
        /// </summary>
        private bool containerExists = false;

        public AzureStorageFileRepositoryImpl(IAzureStorageFileRepositorySettings settings, IOptions<ThumbnailSettings> thumbnailSettings)
        {
            _settings = settings;
            _thumbnailSettings = thumbnailSettings.Value;
            _storageAccount = CloudStorageAccount.Parse(_settings.StorageConnectionString);
            _blobClient = _storageAccount.CreateCloudBlobClient();
            // An empty container name falls back to "public-access"; any other name is lowercased
            // because Azure container names must be lowercase.
            _container = _blobClient.GetContainerReference(string.IsNullOrEmpty(_settings.ContainerName) ? "public-access" : _settings.ContainerName.ToLower());
        }

        public string ProviderName => "Azure Storage";

        public string ProviderType => providerType;

        public async Task AddOrUpdateFileAsync(FileObjectModel fileObject)
        {
            // Stores the main content under the lowercased uid/fid name, using the content type
            // from the metadata.
            await AddOrUpdateFileAsync(fileObject, GetFilePath(fileObject.Metadata.Uid, fileObject.Metadata.Fid), fileObject.Blob, fileObject.Metadata.ContentType);
        }

        public async Task AddOrUpdateThumbnailForFileAsync(Guid uid, string fid)
        {
            // The whole source file is downloaded into memory before any rendering.
            var file = await GetFileAsync(uid, fid);
            Thumbnail thumbnail = new Thumbnail(
                _thumbnailSettings.Width,
                _thumbnailSettings.Height,
                _thumbnailSettings.MakeSquareByCrop,
                _thumbnailSettings.PadColor);

            // A missing source file leaves any existing thumbnail untouched.
            if (file == null)
                return;

            // Check mime type here, then create thumb
            if (MimeTypeMap.IsSupportedImage(file.Metadata.ContentType))
            {
                // Only content types MimeTypeMap accepts as images reach the image renderer; a
                // type that is neither image nor video produces no thumbnail.
                var blob = thumbnail.FromImage(file.Blob);
                // The thumbnail blob gets the source file's uid, fid, name, reference and upload
                // time as metadata but the PNG content type. If FromImage returns null, the null
                // stream makes the private upload throw ArgumentNullException.
                await AddOrUpdateFileAsync(file, GetThumbnailPath(file.Metadata.Uid, file.Metadata.Fid), blob, Thumbnail.MimeType);
            }
            else if (MimeTypeMap.IsSupportedVideo(file.Metadata.ContentType))
            {
                var blob = thumbnail.FromVideo(file.Blob);
                await AddOrUpdateFileAsync(file, GetThumbnailPath(file.Metadata.Uid, file.Metadata.Fid), blob, Thumbnail.MimeType);
            }
        }

        public async Task DeleteFileAsync(Guid uid, string fid)
        {
            await AssertContainerReady();

            // Deletion happens only when the main blob exists; a thumbnail without its main blob
            // is left in place.
            if (!await ExistsAsync(uid, fid))
                return;

            var blockBlob = _container.GetBlockBlobReference(GetFilePath(uid, fid));
            await blockBlob.DeleteIfExistsAsync();

            // DeleteIfExistsAsync makes this a no-op when no thumbnail was ever generated.
            blockBlob = _container.GetBlockBlobReference(GetThumbnailPath(uid, fid));
            await blockBlob.DeleteIfExistsAsync();
        }

        public async Task<bool> ExistsAsync(Guid uid, string fid)
        {
            await AssertContainerReady();

            var blockBlob = _container.GetBlockBlobReference(GetFilePath(uid, fid));
            // Existence is judged by the main blob only, never by the thumbnail.
            return await blockBlob.ExistsAsync();
        }

        public async Task<FileObjectModel?> GetFileAsync(Guid uid, string fid)
        {
            return await GetFileAsync(GetFilePath(uid, fid), uid, fid);
        }

        public async Task<FileObjectModel?> GetThumbnailAsync(Guid uid, string fid)
        {
            // The thumbnail's metadata was copied from the source file, so the result carries the
            // original name and fid with the PNG content type and the thumbnail's own size and
            // ETag.
            return await GetFileAsync(GetThumbnailPath(uid, fid), uid, fid);
        }

        public async Task<PagedList<FileMetadataModel>?> GetFilesAsync(Guid uid, PagingParameters? pagingParameters)
        {
            // The trailing slash lists inside the uid virtual directory rather than matching it as
            // a plain name prefix.
            return await GetFilesAsync(GetUidFolderPath(uid), uid, pagingParameters);
        }

        public async Task<FileMetadataModel?> GetFileMetadataAsync(Guid uid, string fid)
        {
            await AssertContainerReady();

            if (!await ExistsAsync(uid, fid))
                return null;

            var blockBlob = _container.GetBlockBlobReference(GetFilePath(uid, fid));
            // Loads properties and metadata; without it ContentType, Length and the name entry
            // would be empty. Here UploadedDateTimeUtc comes from the blob's LastModified, which
            // changes on every overwrite, while the other read paths use the stored "uploaded"
            // value, and Reference is not filled.
            await blockBlob.FetchAttributesAsync();

            return new FileMetadataModel()
            {
                ContentType = blockBlob.Properties.ContentType,
                Name = WebUtility.UrlDecode(blockBlob.Metadata["name"]),
                Size = blockBlob.Properties.Length,
                Uid = uid,
                Fid = fid,
                ETag = blockBlob.Properties.ETag,
                UploadedDateTimeUtc = blockBlob.Properties.LastModified.Value.UtcDateTime
            };
        }

        public Uri GetFileUri(Guid uid, string fid)
        {
            // BaseUrl is resolved against container/uid/fid by standard relative-URI rules, so a
            // BaseUrl path not ending in a slash loses its last segment.
            string path = _settings.ContainerName + "/" + GetFilePath(uid, fid);

            return new Uri(_settings.BaseUrl, path);
        }

        public Uri GetFileThumbnailUri(Guid uid, string fid)
        {
            string path = _settings.ContainerName + "/" + GetThumbnailPath(uid, fid);

            return new Uri(_settings.BaseUrl, path);
        }

        public string GetFilePath(Guid uid, string fid)
        {
            // The whole name is lowercased, so fid lookups ignore case: fid "Photo.JPG" is stored
            // and found as <uid>/photo.jpg.
            return $"{uid}/{fid}".ToLower();
        }

        public string GetThumbnailPath(Guid uid, string fid)
        {
            // Thumbnails sit one level deeper, so a non-recursive listing of the uid prefix
            // returns them as a virtual directory, not as files.
            return $"{uid}/{_settings.ThumbnailsFolderName}/{fid}".ToLower();
        }

        private string GetUidFolderPath(Guid uid)
        {
            return $"{uid}/".ToLower();
        }

        private async Task AssertContainerReady()
        {
            if (containerExists)
                return;

            // The flag is only set after this call succeeds, so a failed attempt is retried on the
            // next operation.
            await _container.CreateIfNotExistsAsync();
            containerExists = true;
        }

        private async Task<FileObjectModel?> GetFileAsync(string fileName, Guid uid, string fid)
        {
            await AssertContainerReady();

            var blockBlob = _container.GetBlockBlobReference(fileName);
            if (!await blockBlob.ExistsAsync())
                return null;

            // Metadata and properties must be fetched before they are read below; a plain
            // reference has them empty.
            await blockBlob.FetchAttributesAsync();

            FileObjectModel fileObject = new FileObjectModel();
            fileObject.Metadata.ContentType = blockBlob.Properties.ContentType;
            fileObject.Metadata.Name = WebUtility.UrlDecode(blockBlob.Metadata["name"]);
            fileObject.Metadata.Size = blockBlob.Properties.Length;
            fileObject.Metadata.Uid = uid;
            fileObject.Metadata.Fid = fid;
            fileObject.Metadata.Reference = blockBlob.Metadata["reference"];
            fileObject.Metadata.ETag = blockBlob.Properties.ETag;
            // The value was written with the "o" round-trip format; RoundtripKind keeps a UTC
            // value as a UTC DateTime.
            fileObject.Metadata.UploadedDateTimeUtc = DateTime.Parse(blockBlob.Metadata["uploaded"], null, DateTimeStyles.RoundtripKind);

            // The content is buffered fully in memory and rewound so callers read from the start;
            // the caller owns this stream.
            fileObject.Blob = new MemoryStream();
            await blockBlob.DownloadToStreamAsync(fileObject.Blob);
            fileObject.Blob.Position = 0;

            return fileObject;
        }

        private async Task<PagedList<FileMetadataModel>?> GetFilesAsync(string blobSegment, Guid uid, PagingParameters? pagingParameters)
        {
            await AssertContainerReady();

            // Set a default response for paging if user does not supply.
            if (pagingParameters == null)
                pagingParameters = new PagingParameters();

            // Segmented listing: each call returns one batch and a continuation token that is null
            // once the listing is complete.
            BlobContinuationToken token = null;
            IEnumerable<IListBlobItem> blobItems = new List<IListBlobItem>();

            // Process in batches, including Metadata
            do
            {
                // A non-flat listing returns blobs directly under the prefix plus
                // CloudBlobDirectory entries for deeper paths such as the thumbnails folder;
                // OfType keeps only block blobs, so thumbnails are never listed. Metadata is
                // requested so fid, name and uploaded are available without a fetch per blob.
                var response = await _container.ListBlobsSegmentedAsync(blobSegment, false, BlobListingDetails.Metadata, null, token, null, null);
                blobItems = blobItems.Concat(response.Results.OfType<CloudBlockBlob>());
                token = response.ContinuationToken;
            } while (token != null);

            // Total number of files for the uid across all pages, passed to PagedList; an empty
            // folder returns null rather than an empty page.
            var count = blobItems.Count();

            // Empty folder, so no point processing if count = 0
            if (count == 0)
                return null;

            // Paging is done in memory after listing everything: PageSize 10 and PageNumber 3 skip
            // 20 items and take the next 10; a page past the end gives an empty list with the full
            // count.
            var files = blobItems
                .Skip(pagingParameters.PageSize * (pagingParameters.PageNumber - 1))
                .Take(pagingParameters.PageSize).ToList();

            List<FileMetadataModel> items = new List<FileMetadataModel>();
            files.ForEach(item =>
            {
                if (item.GetType() == typeof(CloudBlockBlob))
                {
                    var blockBlob = (CloudBlockBlob)item;

                    // Fid comes from the stored lowercase metadata rather than from the blob name;
                    // Reference is not filled in listings.
                    var siblingMetaData = new FileMetadataModel()
                    {
                        ContentType = blockBlob.Properties.ContentType,
                        Fid = blockBlob.Metadata["fid"],
                        Name = WebUtility.UrlDecode(blockBlob.Metadata["name"]),
                        Size = blockBlob.Properties.Length,
                        Uid = uid,
                        ETag = blockBlob.Properties.ETag,
                        UploadedDateTimeUtc = DateTime.Parse(blockBlob.Metadata["uploaded"], null, DateTimeStyles.RoundtripKind)
                    };

                    items.Add(siblingMetaData);
                }
            });

            return new PagedList<FileMetadataModel>
                (items, count, pagingParameters.PageNumber, pagingParameters.PageSize);
        }
       
        private async Task AddOrUpdateFileAsync(FileObjectModel fileObject, string fileName, Stream blob, string contentType)
        {
            // A null model, null metadata or null content stream raises ArgumentNullException
            // before any service call.
            if (fileObject == null || 
                fileObject.Metadata == null ||
                fileObject.Metadata.Uid == null ||
                blob == null)
                    throw new ArgumentNullException();

            await AssertContainerReady();
            var blockBlob = _container.GetBlockBlobReference(fileName);
            // Properties and metadata are set on the reference before upload so they are sent with
            // it; uploading to an existing name replaces its content and metadata.
            blockBlob.Properties.ContentType = contentType;

            blockBlob.Metadata["uid"] = fileObject.Metadata.Uid.ToString();
            // fid is stored lowercased to match the lowercased blob name.
            blockBlob.Metadata["fid"] = fileObject.Metadata.Fid.ToLower();
            blockBlob.Metadata["uploaded"] = fileObject.Metadata.UploadedDateTimeUtc.ToString("o");
            // Names are URL-encoded because blob metadata values travel as HTTP headers and must
            // be ASCII; every read path decodes them with UrlDecode.
            blockBlob.Metadata["name"] = WebUtility.UrlEncode(fileObject.Metadata.Name);
            blockBlob.Metadata["reference"] = fileObject.Metadata.Reference;
            await blockBlob.UploadFromStreamAsync(blob);
        }
    }
}

/*
 * Settings for the Azure repository: connection string, container name (empty means
 * "public-access"), thumbnail folder segment and public URI base.
 */
namespace PeldaNia.FileStorage.Repositories
{
    public class AzureStorageFileRepositorySettings : Interfaces.IAzureStorageFileRepositorySettings
    {
        public Uri BaseUrl { get; set; }

        public string ThumbnailsFolderName { get; set; }

        public string StorageConnectionString { get; set; } = string.Empty;

        public string ContainerName { get; set; } = string.Empty;
    }
}

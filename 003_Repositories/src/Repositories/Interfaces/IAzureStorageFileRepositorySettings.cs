namespace PeldaNia.FileStorage.Repositories.Interfaces
{
    public interface IAzureStorageFileRepositorySettings
    {
        Uri BaseUrl { get; }

        string ThumbnailsFolderName { get; }

        string StorageConnectionString { get; }

        string ContainerName { get; }
    }
}

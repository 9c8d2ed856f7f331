/*
 * Exposes "azure" as the provider type key for the Azure repository.
 */
#nullable enable
namespace PeldaNia.FileStorage.Repositories
{
    public abstract class AzureStorageFileRepository
    {
        public const string providerType = "azure";
    }
}

/*
 * Exposes "local" as the provider type key for the local repository.
 */
#nullable enable
namespace PeldaNia.FileStorage.Repositories
{
    public abstract class LocalFileRepository
    {
        public const string providerType = "local";
    }
}

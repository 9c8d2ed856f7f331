/*
 * Carries a maximum upload size in bytes.
 */
namespace PeldaNia.FileStorage.Repositories
{
    public class FileStorageSettings
    {
        public int MaxFileUploadSizeInBytes { get; set; }
    }
}

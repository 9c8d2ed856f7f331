/*
 * Holds the existing root folder under which uid folders are created.
 */
namespace PeldaNia.FileStorage.Repositories
{
    public class LocalFileRepositorySettings : Interfaces.ILocalFileRepositorySettings
    {
        public string FilePathRoot { get; set; } = string.Empty;
    }
}

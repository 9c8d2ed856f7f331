namespace PeldaNia.FileStorage.Repositories.Interfaces
{
    public interface ILocalFileRepositorySettings
    {
        string FilePathRoot { get; }
    }
}

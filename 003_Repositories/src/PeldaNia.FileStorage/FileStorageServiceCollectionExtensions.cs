using PeldaNia.Domain.Services;
using PeldaNia.Domain.Services.Interfaces;
using PeldaNia.FileStorage.Models;
using PeldaNia.FileStorage.Repositories;
using PeldaNia.FileStorage.Repositories.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace PeldaNia.FileStorage
{
    public static class FileStorageServiceCollectionExtensions
    {
        /// <summary>
        /// Registers <see cref="IFileStorageService"/> over the repository named by "ProviderType" ("local" or "azure")
        /// in the given section, with <see cref="FileStorageSettings"/> from the section itself,
        /// <see cref="ThumbnailSettings"/> from its "Thumbnails" child and the repository's settings from its "Local" or "Azure" child.
        /// </summary>
        public static IServiceCollection AddFileStorage(this IServiceCollection services, IConfiguration section)
        {
            services.Configure<FileStorageSettings>(section);
            services.Configure<ThumbnailSettings>(section.GetSection("Thumbnails"));

            switch (section["ProviderType"])
            {
                case LocalFileRepository.providerType:
                    services.AddSingleton<ILocalFileRepositorySettings>(section.GetSection("Local").Get<LocalFileRepositorySettings>());
                    services.AddSingleton<IFileRepository, LocalFileRepositoryImpl>();
                    break;
                case AzureStorageFileRepository.providerType:
                    services.AddSingleton<IAzureStorageFileRepositorySettings>(section.GetSection("Azure").Get<AzureStorageFileRepositorySettings>());
                    services.AddSingleton<IFileRepository, AzureStorageFileRepositoryImpl>();
                    break;
                default:
                    throw new NotSupportedException("Unknown file storage provider type [" + section["ProviderType"] + "]");
            }

            return services.AddSingleton<IFileStorageService, FileStorageService>();
        }
    }
}

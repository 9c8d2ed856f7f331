/*
 * Runs the same save, thumbnail, list, metadata, fetch and delete flow against the local and the
 * Azure file storage providers, built from an in-memory configuration. Every test gets its own
 * temporary root folder and its own bucket, and Dispose deletes the folder. Further local-only
 * cases check that saving releases its file handles, and that bad names, oversized uploads and
 * fids that climb out of the bucket's folder are refused, leaving nothing on disk and no folder
 * touched.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Services.Interfaces;
using PeldaNia.FileStorage;
using PeldaNia.FileStorage.Helpers;
using Xunit;

namespace PeldaNia.Tests.FileStorage;

// The "azure" cases need Azurite's blob service on 127.0.0.1:10000 (bash .ci/azurite.sh start).
public class FileStorageTests : IDisposable
{
    /// <summary>
    /// A new GUID in the folder name keeps parallel or leftover runs from sharing files.
    /// </summary>
    private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PeldaNia-Tests-" + Guid.NewGuid().ToString("n"))).FullName;
    private readonly FileBucketImpl _bucket = new(FileBucketKind.EventConfig, 7, Guid.NewGuid());
    /// <summary>
    /// Reads, lists and deletes are addressed by the bucket's uid, while saves take the bucket
    /// itself.
    /// </summary>
    private Guid Uid => _bucket.GetUid().Value;

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// The size limit of 100000 bytes is the one the 100001-byte case exceeds by a single byte;
    /// thumbnails are set to 64 by 64 pixels.
    /// </summary>
    private IFileStorageService Storage(string provider)
    {
        var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ProviderType"] = provider,
            ["MaxFileUploadSizeInBytes"] = "100000",
            ["Thumbnails:GenerateThumbnailsForSupportedMedia"] = "true",
            ["Thumbnails:Width"] = "64",
            ["Thumbnails:Height"] = "64",
            ["Local:FilePathRoot"] = _root,
            ["Azure:StorageConnectionString"] = "UseDevelopmentStorage=true",
            ["Azure:BaseUrl"] = "http://127.0.0.1:10000/devstoreaccount1/",
            ["Azure:ContainerName"] = "peldania-tests",
            ["Azure:ThumbnailsFolderName"] = "thumbnails",
        }).Build();
        return new ServiceCollection().AddFileStorage(settings).BuildServiceProvider().GetRequiredService<IFileStorageService>();
    }

    /// <summary>
    /// FormFile stores ContentType in its Headers, so Headers must be set before ContentType is
    /// assigned.
    /// </summary>
    private static IFormFile Upload(string name, string contentType, byte[] bytes) =>
        new FormFile(new MemoryStream(bytes), 0, bytes.Length, "file", name) { Headers = new HeaderDictionary(), ContentType = contentType };

    /// <summary>
    /// Draws a solid teal bitmap of the given size and returns it encoded as PNG.
    /// </summary>
    private static byte[] Png(int width, int height)
    {
        using var bitmap = new Bitmap(width, height);
        using (var graphics = Graphics.FromImage(bitmap))
            graphics.Clear(Color.Teal);
        using var png = new MemoryStream();
        bitmap.Save(png, ImageFormat.Png);
        return png.ToArray();
    }

    /// <summary>
    /// Disposes the stream it is given once its bytes are copied out.
    /// </summary>
    private static byte[] ReadAll(Stream blob)
    {
        using (blob)
        using (var copy = new MemoryStream())
        {
            blob.CopyTo(copy);
            return copy.ToArray();
        }
    }

    [Theory]
    [InlineData("local")]
    [InlineData("azure")]
    public async Task Stores_an_image_with_a_thumbnail_and_a_text_file_lists_fetches_and_deletes_them(string provider)
    {
        var storage = Storage(provider);
        var png = Png(200, 120);

        // The fid "photo.png" differs from the uploaded name "Photo.png"; the metadata read later
        // keeps the uploaded name.
        Assert.Null((await storage.SaveFileAsync(_bucket, "photo.png", Upload("Photo.png", "image/png", png), false)).Error);
        Assert.Null((await storage.SaveFileAsync(_bucket, "notes.txt", Upload("notes.txt", "text/plain", "hello"u8.ToArray()), false)).Error);

        // A 200 by 120 image yields a 64 by 64 PNG thumbnail, so the configured size is met
        // exactly, not scaled to the source's proportions.
        using (var thumbnail = Image.FromStream(new MemoryStream(ReadAll((await storage.FetchThumbnailAsync(Uid, "photo.png")).Value.Blob))))
        {
            Assert.Equal(ImageFormat.Png, thumbnail.RawFormat);
            Assert.Equal(new Size(64, 64), thumbnail.Size);
        }
        // A text file gets no thumbnail, so asking for one reports a missing file.
        Assert.IsType<FileNotFoundException>((await storage.FetchThumbnailAsync(Uid, "notes.txt")).Error);

        var listed = (await storage.ListFilesAsync(Uid, new PagingParameters())).Value;
        // The names are sorted before comparing because the listing order is not checked.
        Assert.Equal(new[] { "notes.txt", "photo.png" }, listed.Select(f => f.Metadata.Fid).Order());
        Assert.All(listed, f => Assert.Equal(DateTimeKind.Utc, f.Metadata.UploadedDateTimeUtc.Kind));
        // With a page size of 1, TotalCount still counts both files while the page holds one.
        var firstPage = (await storage.ListFilesAsync(Uid, new PagingParameters { PageSize = 1 })).Value;
        Assert.Equal((2, 1), (firstPage.TotalCount, firstPage.Count));

        var metadata = (await storage.GetMetadaAsync(Uid, "photo.png")).Value;
        Assert.Equal(("Photo.png", "image/png", (long)png.Length), (metadata.Name, metadata.ContentType, metadata.Size));
        var fetched = (await storage.FetchFileAsync(Uid, "photo.png")).Value;
        Assert.Equal(DateTimeKind.Utc, fetched.Metadata.UploadedDateTimeUtc.Kind);
        Assert.Equal(png, ReadAll(fetched.Blob));

        Assert.Null((await storage.DeleteFileAsync(Uid, "photo.png")).Error);
        Assert.IsType<FileNotFoundException>((await storage.FetchFileAsync(Uid, "photo.png")).Error);
        Assert.Equal("notes.txt", Assert.Single((await storage.ListFilesAsync(Uid, new PagingParameters())).Value).Metadata.Fid);
        Assert.Null((await storage.DeleteFileAsync(Uid, "notes.txt")).Error);
    }

    [Fact]
    public async Task Local_uris_point_at_the_saved_image_and_its_thumbnail_which_saving_leaves_unlocked()
    {
        // For the local provider both URIs are file URIs; opening each with FileShare.None
        // succeeds only if saving closed its own handles.
        var saved = (await Storage("local").SaveFileAsync(_bucket, "photo.png", Upload("photo.png", "image/png", Png(80, 40)), false)).Value;

        foreach (var uri in new[] { saved.FileUri, saved.ThumbnailUri })
            using (File.Open(uri.LocalPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
    }

    [Theory]
    [InlineData("bad name", 10, typeof(Exception))]              // invalid fid
    [InlineData("big.txt", 100001, typeof(FileLoadException))]   // over MaxFileUploadSizeInBytes
    [InlineData("..", 10, typeof(ArgumentException))]            // climbs out of the bucket's folder
    public async Task Refuses_to_save(string fid, int size, Type error)
    {
        // The upload is all zero bytes of the given size; only the fid and the size vary between
        // cases.
        var result = await Storage("local").SaveFileAsync(_bucket, fid, Upload("a.txt", "text/plain", new byte[size]), false);

        Assert.IsType(error, result.Error);
        // A refused save leaves the temporary root without any file or folder.
        Assert.Empty(Directory.GetFileSystemEntries(_root));
    }

    [Theory]
    [InlineData("missing.txt", typeof(FileNotFoundException))]   // unknown file
    [InlineData("../other", typeof(ArgumentException))]          // climbs out of the bucket's folder
    public async Task Refuses_unknown_or_escaping_fids(string fid, Type error)
    {
        var storage = Storage("local");
        // A sibling folder named "other" lets the case check that "../other" reaches no data
        // outside the bucket.
        var other = Directory.CreateDirectory(Path.Combine(_root, "other")).FullName;

        Assert.IsType(error, (await storage.FetchFileAsync(Uid, fid)).Error);
        Assert.IsType(error, (await storage.FetchThumbnailAsync(Uid, fid)).Error);
        Assert.IsType(error, (await storage.GetMetadaAsync(Uid, fid)).Error);
        Assert.IsType(error, (await storage.DeleteFileAsync(Uid, fid)).Error);
        Assert.True(Directory.Exists(other));
    }
}

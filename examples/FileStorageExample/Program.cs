// Saves an image and a text file through the file storage library, lists them, reads their metadata,
// fetches them and the image's thumbnail, then deletes them.
// dotnet run --project examples/FileStorageExample [-- --provider azure] [--image photo.png] [--text notes.txt]
// The local provider keeps files under FileStorage:Local:FilePathRoot (a folder in the temp folder when empty);
// the Azure provider needs Azurite running (bash .ci/azurite.sh start).
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Services.Interfaces;
using PeldaNia.FileStorage;
using PeldaNia.FileStorage.Helpers;

// Switches are mapped onto configuration keys and added after the JSON file, so they override it;
// --provider sets the FileStorage:ProviderType that AddFileStorage switches on.
var config = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .AddCommandLine(args, new Dictionary<string, string> { ["--provider"] = "FileStorage:ProviderType", ["--image"] = "Image", ["--text"] = "Text" })
    .Build();
// Setting a key on the section writes into the built configuration, so the default root has to be
// set before AddFileStorage, which reads the Local child at once when registering.
var settings = config.GetSection("FileStorage");
if (string.IsNullOrEmpty(settings["Local:FilePathRoot"]))
    settings["Local:FilePathRoot"] = Path.Combine(Path.GetTempPath(), "peldania-files");
// Runs for either provider; CreateDirectory does nothing when the folder already exists.
Directory.CreateDirectory(settings["Local:FilePathRoot"]);

// An unknown ProviderType makes AddFileStorage throw NotSupportedException here, before any file
// is touched.
var storage = new ServiceCollection().AddFileStorage(settings).BuildServiceProvider().GetRequiredService<IFileStorageService>();
var bucket = new FileBucketImpl(FileBucketKind.EventConfig, 1, Guid.NewGuid());
// GetUid returns a nullable Guid, and .Value throws InvalidOperationException if it is null.
var uid = bucket.GetUid().Value;
Console.WriteLine($"Provider {settings["ProviderType"]}, bucket {uid}");

// Each entry is a (file name, bytes) tuple: the given path's file name and contents, or a
// generated PNG or UTF-8 text when the switch is absent, since the is-pattern fails on null.
var files = new[] {
    config["Image"] is string imagePath ? (Path.GetFileName(imagePath), File.ReadAllBytes(imagePath)) : ("example.png", MakePng()),
    config["Text"] is string textPath ? (Path.GetFileName(textPath), File.ReadAllBytes(textPath)) : ("example.txt", Encoding.UTF8.GetBytes("Hello from PeldaNia file storage.\n")),
};
// File ids are the lower-cased names with spaces turned into hyphens, e.g. "My Photo.PNG" becomes
// "my-photo.png"; fids[i] stays paired with files[i] by index.
var fids = files.Select(f => f.Item1.ToLower().Replace(' ', '-')).ToArray();

for (var i = 0; i < files.Length; i++) {
    var (name, bytes) = files[i];
    // FormFile starts with Headers null, and its ContentType setter writes into Headers, so the
    // HeaderDictionary is assigned first; the type comes from the extension, e.g. .png gives
    // image/png and an unknown one application/octet-stream.
    var file = new FormFile(new MemoryStream(bytes), 0, bytes.Length, "file", name) { Headers = new HeaderDictionary(), ContentType = MimeTypeMap.GetMimeType(name) };
    // Check throws the result's error, so the first failed save ends the run.
    var stored = Check(await storage.SaveFileAsync(bucket, fids[i], file, false));
    Console.WriteLine($"Stored    {stored.Metadata.Fid}: {stored.Metadata.Name}, {stored.Metadata.ContentType}, {stored.Metadata.Size} bytes at {stored.FileUri}");
}

// A new PagingParameters asks for page 1 of 50, which is enough for both files.
var listed = Check(await storage.ListFilesAsync(uid, new PagingParameters()));
Console.WriteLine($"Listed    {listed.Count} files: {string.Join(", ", listed.Select(f => f.Metadata.Fid))}");

foreach (var fid in fids) {
    var metadata = Check(await storage.GetMetadaAsync(uid, fid));
    Console.WriteLine($"Metadata  {fid}: {metadata.Name}, {metadata.ContentType}, {metadata.Size} bytes, uploaded {metadata.UploadedDateTimeUtc:u}");
    var fetched = Check(await storage.FetchFileAsync(uid, fid));
    // The blob is copied into memory so its length and, for text/ content types, its UTF-8 text
    // can be printed; the blob is disposed by hand once copied.
    using (var reader = new MemoryStream()) {
        fetched.Blob.CopyTo(reader);
        fetched.Blob.Dispose();
        var text = metadata.ContentType.StartsWith("text/") ? $": \"{Encoding.UTF8.GetString(reader.ToArray()).Trim()}\"" : "";
        Console.WriteLine($"Fetched   {fid}: {reader.Length} bytes{text}");
    }
    // IsSupportedMedia accepts listed image types only, so the text file and any video skip the
    // thumbnail step.
    if (!MimeTypeMap.IsSupportedMedia(metadata.ContentType))
        continue;
    var thumbnail = Check(await storage.FetchThumbnailAsync(uid, fid));
    // The thumbnail is decoded only to print its size and format; Blob.Length is read before the
    // blob is disposed on the next line.
    using (var thumb = Image.FromStream(thumbnail.Blob))
        Console.WriteLine($"Thumbnail {fid}: {thumb.Width}x{thumb.Height} {(thumb.RawFormat.Equals(ImageFormat.Png) ? "PNG" : thumb.RawFormat)}, {thumbnail.Blob.Length} bytes");
    thumbnail.Blob.Dispose();
}

// Deletes run only after every fetch, and each result's HasError and Error are read directly
// instead of going through Check.
foreach (var fid in fids) {
    var deleted = await storage.DeleteFileAsync(uid, fid);
    if (deleted.HasError) throw deleted.Error;
    Console.WriteLine($"Deleted   {fid}");
}
// Lists the bucket again to show how many files remain after the deletes.
Console.WriteLine($"Listed    {Check(await storage.ListFilesAsync(uid, new PagingParameters())).Count} files after deleting");

// Turns a service result into its value, throwing the carried error on failure so the top-level
// program stops at the first failed call.
static T Check<T>(IServiceResult<T> result) => result.HasError ? throw result.Error : result.Value;

// Draws a 320x200 PNG with a steel-blue background and a 120-pixel gold circle, so the image path
// works without an input file. The Graphics is disposed before saving so the drawing reaches the
// bitmap.
static byte[] MakePng() {
    using var bitmap = new Bitmap(320, 200);
    using (var graphics = Graphics.FromImage(bitmap)) {
        graphics.Clear(Color.SteelBlue);
        graphics.FillEllipse(Brushes.Gold, 100, 40, 120, 120);
    }
    using var png = new MemoryStream();
    bitmap.Save(png, ImageFormat.Png);
    return png.ToArray();
}

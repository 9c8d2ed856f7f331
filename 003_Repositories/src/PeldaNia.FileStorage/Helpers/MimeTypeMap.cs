namespace PeldaNia.FileStorage.Helpers
{
    /// <summary>
    /// The file types the library knows by extension, and which of them it can make a thumbnail from.
    /// </summary>
    public static class MimeTypeMap
    {
        private static readonly Dictionary<string, string> _mimeTypes = new(StringComparer.OrdinalIgnoreCase)
        {
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".txt", "text/plain" },
            { ".csv", "text/csv" },
            { ".json", "application/json" },
            { ".pdf", "application/pdf" },
            { ".mp4", "video/mp4" },
            { ".mov", "video/quicktime" },
            { ".webm", "video/webm" },
        };

        public static string GetMimeType(string fileName) =>
            _mimeTypes.TryGetValue(Path.GetExtension(fileName), out var mimeType) ? mimeType : "application/octet-stream";

        public static bool IsSupportedImage(string? contentType) =>
            contentType != null && contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase) && _mimeTypes.ContainsValue(contentType.ToLower());

        public static bool IsSupportedVideo(string? contentType) =>
            contentType != null && contentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase) && _mimeTypes.ContainsValue(contentType.ToLower());

        // Thumbnails are made from images only (Thumbnail.FromVideo is not implemented), so a video is stored without one.
        public static bool IsSupportedMedia(string? contentType) => IsSupportedImage(contentType);
    }
}

/*
 * Turns an image stream into a PNG thumbnail stream using options fixed at construction. FromImage
 * hands them to GetThumbnailFromImage, which scales to both sizes when both are set, keeps aspect
 * ratio when only one is, then crops from the top-left corner when makeSquareByCrop is true or
 * pads when it is false.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace PeldaNia.FileStorage.Models
{
    public class Thumbnail
    {
        public const string MimeType = "image/png";

        private int? _width;
        private int? _height;
        private bool? _makeSquareByCrop;
        private Color _padColor;

        public Thumbnail(int? width, int? height, bool? makeSquareByCrop, Color padColor)
        {
            _width = width;
            _height = height;

            _makeSquareByCrop = makeSquareByCrop;
            _padColor = padColor;
        }

        public Stream? FromImage(Stream blob)
        {
            return Save(blob.GetThumbnailFromImage(_width, _height, _makeSquareByCrop, _padColor));
        }

        public Stream FromVideo(Stream blob)
        {
            throw new NotImplementedException(nameof(FromVideo));
        }

        /// <summary>
        /// Returns null when rendering failed; otherwise encodes the image as PNG, disposes it and
        /// rewinds the stream so callers read from the start.
        /// </summary>
        private Stream? Save(Image? thumbnail)
        {
            if (thumbnail == null)
                return null;

            MemoryStream stream = new MemoryStream();
            using (thumbnail)
                thumbnail.Save(stream, ImageFormat.Png);
            stream.Position = 0;

            return stream;
        }
    }
}

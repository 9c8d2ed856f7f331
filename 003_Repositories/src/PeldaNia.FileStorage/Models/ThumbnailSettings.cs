/*
 * Bound from the Thumbnails child of the file storage section: whether thumbnails are made, target
 * width and height, crop-to-square choice and pad colour.
 */
using System.Drawing;

namespace PeldaNia.FileStorage.Models
{
    public class ThumbnailSettings
    {
        public bool GenerateThumbnailsForSupportedMedia { get; set; }

        public int? Width { get; set; }

        public int? Height { get; set; }

        public bool? MakeSquareByCrop { get; set; }

        public Color PadColor { get; set; }
    }
}

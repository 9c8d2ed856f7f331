using System.Drawing;

namespace PeldaNia.FileStorage.Models
{
    public static class ThumbnailHelper
    {
        /// <summary>
        /// Creates a thumbnail from an image.
        /// </summary>
        /// <param name="blob"></param>
        /// <param name="width">The max width.</param>
        /// <param name="height">The max height.</param>
        /// <param name="makeSquareByCrop">Square the image with crop if true, pad if false.</param>
        /// <param name="padColor">The background colour when square it by padding.</param>
        /// <returns>An <see cref="Image"/></returns> or null on error.
        public static Image? GetThumbnailFromImage(this Stream blob, int? width, int? height, bool? makeSquareByCrop, Color padColor)
        {
            if (blob == null)
                return null;

            // Every failure inside, including decode errors, becomes a null result rather than an
            // exception.
            try
            {
                // Check for empty fileObject, this can happen when image is 0x0
                // Which is a valid image loaded by Image.FromStream, which will
                // caused Arg Exceptions with the below native Image GetThumbnail
                // NOTE: API throws OutOfMemory exception if Stream is not a supported image, so only send supported mimetypess to this!
                Image img = Image.FromStream(blob);
                if (img.Width == 0 || img.Height == 0)
                {
                    // Disposed before returning so the loaded image is not left open.
                    img.Dispose();
                    return null;
                }

                // With both sizes set the image is stretched to exactly width x height, and the
                // aspect ratio is not kept. With neither set it keeps its size.
                if (width.HasValue && height.HasValue)
                {
                    // Ok as is
                    using (var original = img) img = original.GetThumbnailImage(width.Value, height.Value, () => false, IntPtr.Zero);

                }
                else if (width.HasValue && !height.HasValue)
                {
                    // Only width given, so height follows the aspect ratio. For example, 800x600
                    // at width 200 gives a scale of 0.25 and a height of 150. Decimal avoids
                    // integer division.
                    decimal scale = Convert.ToDecimal(width.Value) / Convert.ToDecimal(img.Width);
                    int scaledHeight = Convert.ToInt32(img.Height * scale);
                    // The using disposes the pre-scaled image, because img already points at the
                    // new one.
                    using (var original = img) img = original.GetThumbnailImage(width.Value, scaledHeight, () => false, IntPtr.Zero);

                }
                else if (!width.HasValue && height.HasValue)
                {
                    // Only height given, the mirror case. For example, 800x600 at height 150 gives
                    // a width of 200.
                    decimal scale = Convert.ToDecimal(height.Value) / Convert.ToDecimal(img.Height);
                    int scaledWidth = Convert.ToInt32(img.Width * scale);
                    using (var original = img) img = original.GetThumbnailImage(scaledWidth, height.Value, () => false, IntPtr.Zero);
                }

                // Squaring runs after scaling. Crop keeps the top-left square of side min(w,h), so
                // 200x150 becomes 150x150. Pad centres the image on a max(w,h) square.
                if (makeSquareByCrop.HasValue)
                {
                    var imageSize = Math.Min(img.Width, img.Height);
                    using (var original = img) img = makeSquareByCrop.Value ?
                       original.Crop(0, 0, imageSize, imageSize, imageSize, imageSize) :
                       original.Pad(padColor);
                }

                return img;
            }
            catch (Exception) { return null;  }
        }

        /// <summary>
        /// Pads an image to be square using the background colour.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="backColor"></param>
        /// <returns></returns>
        public static Image Pad(this Image image, Color backColor)
        {
            // The side is the larger dimension, so 200x150 gets 25-pixel bands above and below.
            // Integer halving can make the far band one pixel wider. The source is not disposed
            // here.
            int maxDimension = Math.Max(image.Height, image.Width);
            Size squareSize = new Size(maxDimension, maxDimension);

            var bitmap = new Bitmap(squareSize.Width, squareSize.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                using var brush = new SolidBrush(backColor);
                graphics.FillRectangle(brush, 0, 0, squareSize.Width, squareSize.Height);
                graphics.DrawImage(image, squareSize.Width / 2 - image.Width / 2, squareSize.Height / 2 - image.Height / 2, image.Width, image.Height);

            };
            return bitmap;
        }

        /// <summary>
        /// Crops an image to a given size.
        /// </summary>
        /// <param name="sourceImage">The source image to crop.</param>
        /// <param name="sourceX">Position to start crop.</param>
        /// <param name="sourceY">Position to start crop.</param>
        /// <param name="sourceWidth">Max width of crop.</param>
        /// <param name="sourceHeight">Max height of crop.</param>
        /// <param name="destinationWidth">Destination size width.</param>
        /// <param name="destinationHeight">Destination size height.</param>
        /// <returns>The cropped <see cref="Image"/>.</returns>
        public static Image Crop(this Image sourceImage, int sourceX, int sourceY, int sourceWidth, int sourceHeight, int destinationWidth, int destinationHeight)
        {
            // Scales the source rectangle into a new bitmap of the destination size. With equal
            // sizes, as GetThumbnailFromImage passes, it is a plain cut. The source is not
            // disposed.
            var bitmap = new Bitmap(destinationWidth, destinationHeight);

            using var destinationGraphics = Graphics.FromImage(bitmap);

            destinationGraphics.DrawImage(sourceImage, new Rectangle(0, 0, destinationWidth, destinationHeight), new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight), GraphicsUnit.Pixel);

            return bitmap;
        }
    }
}

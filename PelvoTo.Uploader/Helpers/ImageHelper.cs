using System.Drawing;
using System.Drawing.Imaging;

namespace PelvoTo.Uploader.Helpers
{
    internal static class ImageHelper
    {
        private static readonly ImageFormat[] _knownFormats = new ImageFormat[]
        {
            ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Gif, ImageFormat.Bmp, ImageFormat.Tiff, ImageFormat.Icon
        };

        /// <summary>
        /// Returns the format the image was read in; an image made in memory gets Png.
        /// </summary>
        public static ImageFormat GetIamgeFormat(Image img)
        {
            foreach (ImageFormat format in _knownFormats)
            {
                if (format.Guid == img.RawFormat.Guid)
                {
                    return format;
                }
            }
            return ImageFormat.Png;
        }
    }
}

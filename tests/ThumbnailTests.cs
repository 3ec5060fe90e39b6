using System.Drawing;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Properties;
using Xunit;

namespace PelvoTo.Tests
{
    public class ThumbnailTests
    {
        /// <summary>
        /// Draws a red image of the given size into a 200x100 thumbnail and returns which of the
        /// given points came out red.
        /// </summary>
        static bool[] RedAt(int width, int height, params Point[] points)
        {
            Size saved = Settings.Default.LadgeThumbnailSize;
            Settings.Default.LadgeThumbnailSize = new Size(200, 100);
            try
            {
                Bitmap image = new Bitmap(width, height);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Red);
                }
                Bitmap thumbnail = (Bitmap)DescriptorFactory.CreateThumbnail(image);
                Assert.Equal(new Size(205, 105), thumbnail.Size);
                return System.Array.ConvertAll(points, p => thumbnail.GetPixel(p.X, p.Y).ToArgb() == Color.Red.ToArgb());
            }
            finally
            {
                Settings.Default.LadgeThumbnailSize = saved;
            }
        }

        [Fact]
        public void ImageIsScaledToFitTheBoxAndCentred()
        {
            // The comment's example: 800x600 becomes 133x100 at x=33.
            Assert.Equal(new[] { false, true, true, true, true, false },
                RedAt(800, 600, new Point(30, 50), new Point(36, 50), new Point(100, 3), new Point(100, 96), new Point(163, 50), new Point(168, 50)));
            // A wide image fills the width and is centred vertically: 1000x100 becomes 200x20 at y=40.
            Assert.Equal(new[] { false, true, true, false },
                RedAt(1000, 100, new Point(100, 37), new Point(100, 42), new Point(100, 57), new Point(100, 62)));
        }
    }
}

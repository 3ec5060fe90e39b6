/*
 * Builds ImageDescriptor objects for newly captured or opened images. CreateDescriptor calls
 * CreateThumbnail to make a bordered thumbnail fitted into the configured LadgeThumbnailSize box.
 * It then fills the descriptor with the image, its path, its detected format and the local
 * creation time.
 */
using System;
using System.Drawing;

using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.BusinessLogic
{
    class DescriptorFactory
    {
        public static ImageDescriptor CreateDescriptor(Image img, String path)
        {
            // The in-memory image is stored on the descriptor, so the descriptor's Image getter
            // will not reload it from the path.
            ImageDescriptor descriptor = new ImageDescriptor();
            ThumbnailImage thumbnail = new ThumbnailImage();
            thumbnail.Image = CreateThumbnail(img);
            descriptor.LargeThumbnailImage = thumbnail;
            descriptor.FilePath = path;
            descriptor.Image = img;
            descriptor.OriginalImageFormat = ImageHelper.GetIamgeFormat(img);
            descriptor.CreationTime = DateTime.Now;
            return descriptor;
        }

        /// <summary>
        /// Scales img to fit the box while keeping its aspect ratio, centers it and draws a border.
        /// It then copies the result onto a bitmap five pixels wider and taller, so the right and
        /// bottom margins stay empty.
        /// </summary>
        public static Image CreateThumbnail(Image img)
        {
            int left=0, top = 0;
            int newWidth=0, newHeight = 0;
            using (Image thumbnail = new Bitmap(
                Properties.Settings.Default.LadgeThumbnailSize.Width,
                Properties.Settings.Default.LadgeThumbnailSize.Height))
            {
                Image newImage = new Bitmap(
                    Properties.Settings.Default.LadgeThumbnailSize.Width + 5,
                    Properties.Settings.Default.LadgeThumbnailSize.Height + 5);

                Graphics thumbnailGraph = Graphics.FromImage(thumbnail);

                newHeight = Properties.Settings.Default.LadgeThumbnailSize.Height;
                newWidth = Properties.Settings.Default.LadgeThumbnailSize.Width;

                // Compares the aspect ratios as height over width to pick which side limits the
                // fit. With a 100x75 box, an 800x600 image gives 0.75 >= 0.75 and fills the box
                // exactly. A 400x600 image (1.5) gets newWidth 400*75/600 = 50 and left (100-50)/2
                // = 25.
                if ((float)img.Height / img.Width >= (float)newHeight / newWidth)
                {
                    // In this branch newWidth becomes at most the box width, so the horizontal
                    // offset is zero or positive.
                    newWidth = (int)((float)img.Width * newHeight / img.Height);
                    
                    left = (Properties.Settings.Default.LadgeThumbnailSize.Width - newWidth) / 2;
                }
                else
                {
                    // Wider images are limited by width instead: a 1000x250 image in a 100x75 box
                    // gets newHeight 250*100/1000 = 25 and top (75-25)/2 = 25.
                    newHeight = (int)((float)img.Height * newWidth / img.Width);
                    top = (Properties.Settings.Default.LadgeThumbnailSize.Height - newHeight) / 2;
                }

                thumbnailGraph.DrawImage(img, left, top, newWidth, newHeight);
                // The borders are drawn after the image, so they overlay its edges: a gray outline
                // on the outermost pixels and a light gray one a pixel inside.
                thumbnailGraph.DrawRectangle(Pens.Gray, 0, 0,
                    Properties.Settings.Default.LadgeThumbnailSize.Width - 1,
                    Properties.Settings.Default.LadgeThumbnailSize.Height - 1);
                thumbnailGraph.DrawRectangle(Pens.LightGray, 1, 1,
                  Properties.Settings.Default.LadgeThumbnailSize.Width - 3,
                  Properties.Settings.Default.LadgeThumbnailSize.Height - 3);

                thumbnailGraph.SetClip(new Rectangle(0, 0,
                    Properties.Settings.Default.LadgeThumbnailSize.Width + 5,
                    Properties.Settings.Default.LadgeThumbnailSize.Height + 5));

                thumbnailGraph.Flush();
                thumbnailGraph.Dispose();

                Graphics gr;
                gr = Graphics.FromImage(newImage);
                gr.DrawImage(thumbnail, new Rectangle(0, 0,
                     Properties.Settings.Default.LadgeThumbnailSize.Width,
                     Properties.Settings.Default.LadgeThumbnailSize.Height));
                gr.Dispose();

                return newImage;
            }
        }
    }
}

using System;
using System.Drawing.Imaging;
using System.Reflection;

using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.Helpers
{
    internal static class SettingsHelper
    {
        /// <summary>
        /// The format named by the ScreenshotFormat setting (Png, Jpeg or Gif).
        /// </summary>
        public static ImageFormat ScreenshotImageFormat
        {
            get { return (ImageFormat)typeof(ImageFormat).GetProperty(Settings.Default.ScreenshotFormat).GetValue(null, null); }
        }

        public static string UploadUrl
        {
            get { return Settings.Default.UploadUrl; }
        }

        public static string UpdateUrl
        {
            get { return Settings.Default.UpdateUrl; }
        }

        public static Version AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// Major and minor version, as shown in the user agent.
        /// </summary>
        public static string LargeVersion
        {
            get { return AssemblyVersion.ToString(2); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;

using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.Helpers
{
    internal static class FileSystemHelper
    {
        #region public properties

        /// <summary>
        /// The program's folder in the user's data, where the uploads list and screenshots are
        /// kept.
        /// </summary>
        public static string UserDataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Pict.com Uploader");
            }
        }

        /// <summary>
        /// The extensions the shell menu accepts, lower-case and without a dot.
        /// </summary>
        public static List<string> SupportedImageExtensions
        {
            get { return ShellExtensions.UploaderShellMenu.SupportedImageExtensions; }
        }

        /// <summary>
        /// OpenFileDialog filter of the supported images.
        /// </summary>
        public static string ImageFilePattern
        {
            get
            {
                string pattern = "*." + string.Join(";*.", SupportedImageExtensions.ToArray());
                return string.Format("Images ({0})|{0}", pattern);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// A new file path in the screenshots folder, with the extension of the screenshot format.
        /// </summary>
        public static string GetPathForScreenshot()
        {
            string folder = Path.Combine(UserDataFolder, "Screenshots");
            Directory.CreateDirectory(folder);
            string extension = Settings.Default.ScreenshotFormat.ToLower();
            string name = string.Format("Screenshot {0:yyyy-MM-dd HH.mm.ss}", DateTime.Now);
            string path = Path.Combine(folder, name + "." + extension);
            for (int i = 2; File.Exists(path); i++)
            {
                path = Path.Combine(folder, string.Format("{0} ({1}).{2}", name, i, extension));
            }
            return path;
        }

        public static string GetFileNameByPath(string path)
        {
            return Path.GetFileName(path);
        }

        #endregion
    }
}

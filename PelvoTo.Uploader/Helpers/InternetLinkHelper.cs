/*
 * Opens a link through the shell, turning a malformed address or a failed start into an
 * UploaderException with a resource message.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.Helpers
{
    internal static class InternetLinkHelper
    {
        /// <summary>
        /// Opens the link with the system's handler.
        /// </summary>
        public static void ExecuteLink(string link)
        {
            Uri uri;
            // Relative text such as "a/b.png" is rejected here.
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri))
            {
                throw new UploaderException(Resources.WrongLinkFormat);
            }
            try
            {
                Process.Start(uri.AbsoluteUri);
            }
            catch (Win32Exception ex)
            {
                // Process.Start raises Win32Exception when nothing can open the link.
                throw new UploaderException(Resources.ApplicationWasNotInstalled, ex);
            }
        }
    }
}

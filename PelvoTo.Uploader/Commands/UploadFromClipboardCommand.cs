/*
 * Uploads the image on the clipboard. Enabled follows the clipboard: the constructor subscribes to
 * ClipboardImageMonitor, and each change calls FireStateChanged. OnExecute reads the image and
 * hands it off to be saved as a screenshot file and uploaded.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Properties;
using System.Threading;

namespace PelvoTo.Uploader.Commands
{
    class UploadFromClipboardCommand : UploadImageCommand
    {
        public UploadFromClipboardCommand()
        {
            _text = "Upload image from &clipboard";
            _shortcut = "Ctrl+Shift+U";
            ClipboardImageMonitor.ImageCopied += ClipboardImageChanged;
            ClipboardImageMonitor.ImageRemoved += ClipboardImageChanged;
        }

        private void ClipboardImageChanged()
        {
            FireStateChanged();
        }

        public override bool Enabled
        {
            get
            {
                return Clipboard.ContainsImage();
            }
        }

        #region protected methods

        protected override void OnExecute()
        {
            // Checked again because the clipboard can change between the command being enabled and
            // being run. The image is read here and passed on, so SaveAndUpload never touches the
            // clipboard.
            if (Clipboard.ContainsImage())
            {
                ExecuteAsyncSafty(new ParameterizedThreadStart(SaveAndUpload), Clipboard.GetImage());
            }
        }

        protected void SaveAndUpload(object obj)
        {
            try
            {
                System.Drawing.Image img = (System.Drawing.Image)obj;

                String screenshotPath = FileSystemHelper.GetPathForScreenshot();
                img.Save(screenshotPath, SettingsHelper.ScreenshotImageFormat);

                // True because the file was just saved in the configured screenshot format.
                UploadImage(img, screenshotPath, true);
                CommandProvider.Instance.ExecuteCommand(typeof(OpenMainFormCommand));
            }
            catch (Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        #endregion
    }
}

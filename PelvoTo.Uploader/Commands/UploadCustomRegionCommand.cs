/*
 * Lets the user pick a screen region, saves the screenshot in the configured format and uploads
 * it, then brings up the main form. The selector runs through ExecuteAsyncSafty, and a flag keeps
 * a second selector from opening while one is shown.
 */
using System;
using System.Drawing;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.UI;

using PelvoTo.Uploader.Properties;

using PelvoTo.Uploader.Helpers;
using System.Threading;

namespace PelvoTo.Uploader.Commands
{
    class UploadCustomRegionCommand : UploadImageCommand
    {
        #region private variables

        private bool _isFormShowed;

        #endregion

        #region Constructors

        public UploadCustomRegionCommand()
        {
            _text = "Upload custom &area screenshot";
            _shortcut = "Ctrl+PrtScr";
        }

        #endregion

        #region protected methods

        protected override void OnExecute()
        {
            ExecuteAsyncSafty(new ParameterizedThreadStart(ShowRegionSelector), null);
        }

        protected void ShowRegionSelector(object obj)
        {
            // Checked outside the try block, so this early return does not reach the finally that
            // clears the flag owned by the selector already open.
            if (_isFormShowed)
            {
                return;
            }
            try
            {
                _isFormShowed = true;
                using (SelectPrintScreenAreaMainForm printScreenForm = new SelectPrintScreenAreaMainForm())
                {
                    if (printScreenForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Image img = printScreenForm.ScreenShot;
                        string screenshotPath = FileSystemHelper.GetPathForScreenshot();
                        img.Save(screenshotPath, SettingsHelper.ScreenshotImageFormat);
                        // True makes the descriptor use the configured screenshot format, which
                        // matches the format the file was just saved in.
                        UploadImage(img, screenshotPath, true);
                        CommandProvider.Instance.ExecuteCommand(typeof(OpenMainFormCommand));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from capture, saving or upload setup go to ErrorManager instead of
                // escaping.
                ErrorManager.HandleError(ex);
            }
            finally
            {
                _isFormShowed = false;
            }
        }

        #endregion
    }
}

/*
 * Uploads one or more image files, either chosen in a dialog or passed as paths. Execute hands the
 * path list to ExecuteAsyncSafty and then opens the main form. SaveAndUpload loads and uploads
 * each file in order.
 */
using System;
using System.Windows.Forms;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.UI;
using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.Helpers;
using System.Threading;
using System.IO;

namespace PelvoTo.Uploader.Commands
{
    class UploadFromFileCommand : UploadImageCommand
    {
        #region Constructors

        public UploadFromFileCommand()
        {
            _text = "Upload image from &file";
        }

        #endregion

        #region public methods

        protected override void OnExecute()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = FileSystemHelper.ImageFilePattern;
            // Multiselect lets several files go in one batch.
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                Execute(fileDialog.FileNames);
            }
        }

        public void Execute(string[] paths)
        {
            ExecuteAsyncSafty(new ParameterizedThreadStart(SaveAndUpload), paths);
            CommandProvider.Instance.ExecuteCommand(typeof(OpenMainFormCommand));
        }

        #endregion

        #region protected methods

        protected void SaveAndUpload(object obj)
        {
            string[] paths = (string[])obj;
            foreach (string path in paths)
            {
                try
                {
                    System.Drawing.Image img = System.Drawing.Image.FromFile(path);
                    // False keeps the format detected from the file itself rather than the
                    // screenshot setting.
                    UploadImage(img, path, false);
                }
                catch (OutOfMemoryException exception)
                {
                    // Image.FromFile throws OutOfMemoryException for a file that is not a valid
                    // image, and it is reported here with the file name. The throw ends the loop,
                    // so later paths in the batch are skipped.
                    string fileName = FileSystemHelper.GetFileNameByPath(path);
                    throw new UploaderException(String.Format(Resources.IncorrectImageFormat, fileName), exception);
                }
                catch (FileNotFoundException exception)
                {
                    // A missing file is reported with its full path, and the loop ends there too.
                    throw new UploaderException (String.Format(Resources.FileCouldNotBeFound, path), exception);
                }
            }
        }

        #endregion
    }
}

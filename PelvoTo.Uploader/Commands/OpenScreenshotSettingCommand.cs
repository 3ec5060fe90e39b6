/*
 * Command that opens the screenshot settings editor as a modal dialog and releases it after the
 * editor is closed.
 */
using PelvoTo.Uploader.UI;

namespace PelvoTo.Uploader.Commands
{
    class OpenScreenshotSettingCommand : AbstractCommand
    {
        public OpenScreenshotSettingCommand()
        {
            _text = "&Screenshot Settings";
        }

        /// <summary>
        /// Shows the screenshot settings editor modally.
        /// </summary>
        protected override void OnExecute()
        {
            // ShowDialog blocks until the editor closes, and only then does the using block
            // dispose it.
            using (ScreenshotSettingsEditor seForm = new ScreenshotSettingsEditor())
            {
                seForm.ShowDialog();
            }
        }
    }
}

/*
 * Command that opens the advanced settings form as a modal dialog and releases the form once the
 * dialog is closed.
 */
using PelvoTo.Uploader.UI;

namespace PelvoTo.Uploader.Commands
{
    class OpenAdvancedSettingsCommand : AbstractCommand
    {
        public OpenAdvancedSettingsCommand()
        {
            _text = "&Advanced Settings";
        }

        /// <summary>
        /// Shows the advanced settings form modally.
        /// </summary>
        protected override void OnExecute()
        {
            // The using block disposes the form, because a form shown with ShowDialog is not
            // disposed when it closes.
            using (AbvansedSettingsEditorForm form = new AbvansedSettingsEditorForm())
            {
                form.ShowDialog();
            }
        }
    }
}

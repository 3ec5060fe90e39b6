/*
 * Command that shows the about box modally and disposes the form after the user closes it.
 */
using PelvoTo.Uploader.UI;

namespace PelvoTo.Uploader.Commands
{
    class ShowAboutBoxCommand : AbstractCommand
    {
        public ShowAboutBoxCommand()
        {
            _text = "&About";
        }

        /// <summary>
        /// Shows the about box modally.
        /// </summary>
        protected override void OnExecute()
        {
            // A form shown with ShowDialog is only hidden on close, so the using block disposes
            // it.
            using (AboutRalteniaBox aboutForm = new AboutRalteniaBox())
            {
                aboutForm.ShowDialog();
            }
        }
    }
}

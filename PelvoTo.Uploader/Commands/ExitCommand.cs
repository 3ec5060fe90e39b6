using System.Windows.Forms;

namespace PelvoTo.Uploader.Commands
{
    class ExitCommand : AbstractCommand
    {
        public ExitCommand()
        {
            _text = "E&xit";
        }

        /// <summary>
        /// Ends the program; the main window closes for real and takes the tray icon with it.
        /// </summary>
        protected override void OnExecute()
        {
            Application.Exit();
        }
    }
}

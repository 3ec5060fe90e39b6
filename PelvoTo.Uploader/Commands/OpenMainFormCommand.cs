using PelvoTo.Uploader.UI;

using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.Helpers;

namespace PelvoTo.Uploader.Commands
{
    class OpenMainFormCommand : AbstractCommand
    {
        public OpenMainFormCommand()
        {
            _text = "&Open";
        }

        /// <summary>
        /// With no main form the command is always enabled. Otherwise it is enabled while the form
        /// lacks the focus, that is while it is hidden, minimized or behind another window.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (MainForm.Instance == null)
                {
                    return true;
                }
                return !MainForm.Instance.Focused;
            }
        }

        protected override void OnExecute()
        {
            // Does nothing when no main form exists.
            if (MainForm.Instance != null)
            {
                MainForm.Instance.RestoreWindow();
            }
        }
    }
}

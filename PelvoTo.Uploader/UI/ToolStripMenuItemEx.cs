/*
 * Builds a menu item from a command: it copies the command's text, enabled state and shortcut
 * label, and stores the command in Tag. It then follows the command's state changes to update
 * Enabled. A click runs the stored command through the shared CommandProvider.
 */
using PelvoTo.Uploader.Commands;
using System.Windows.Forms;

namespace PelvoTo.Uploader.UI
{
    internal class ToolStripMenuItemEx : ToolStripMenuItem
    {
        public ToolStripMenuItemEx(AbstractCommand command)
        {
            this.Text = command.Text;
            this.Enabled = command.Enabled;
            this.Tag = command;
            command.CommandStateChanged += new CommandStateChangedDelegate(command_CommandStateChanged);

            if (!string.IsNullOrEmpty(command.Shortcut))
            {
                ShortcutKeyDisplayString = command.Shortcut;
            }

            this.Click += delegate(object sender, System.EventArgs args)
            {
                // The command is read back from the sender's Tag rather than captured, so the
                // handler works for whichever menu item raised the click.
                AbstractCommand c = (AbstractCommand)((ToolStripMenuItem)sender).Tag;
                CommandProvider.Instance.ExecuteCommand(c);
            };
        }

        private void command_CommandStateChanged(AbstractCommand command)
        {
            try
            {
                this.Enabled = command.Enabled;
            }
            catch
            {
            }
        }
    }
}

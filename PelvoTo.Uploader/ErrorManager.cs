using System;
using System.Diagnostics;
using System.Windows.Forms;

using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.UI;

namespace PelvoTo.Uploader
{
    /// <summary>
    /// Reports errors, asks the user for confirmation and shows tray notifications.
    /// </summary>
    internal static class ErrorManager
    {
        #region public static methods

        /// <summary>
        /// An UploaderException with NotifyUser false is only traced; any other error is shown in
        /// a message box, on the main window's thread when called from another one.
        /// </summary>
        public static void HandleError(Exception exception)
        {
            Trace.WriteLine(exception.ToString());

            UploaderException uploaderException = exception as UploaderException;
            if (uploaderException != null && !uploaderException.NotifyUser)
            {
                return;
            }

            MethodInvoker show = delegate
            {
                MessageBox.Show(exception.Message, Resources.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            MainForm form = MainForm.Instance;
            if (form != null && form.IsHandleCreated && form.InvokeRequired)
            {
                form.BeginInvoke(show);
            }
            else
            {
                show();
            }
        }

        /// <summary>
        /// Asks a Yes/No question; true when the user answers Yes.
        /// </summary>
        public static bool YNConfirmAction(string message)
        {
            return MessageBox.Show(message, Resources.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Shows a balloon on the tray icon; clicking it executes the commands.
        /// </summary>
        public static void Notify(string message, ToolTipIcon icon, AbstractCommand[] commands)
        {
            MainForm form = MainForm.Instance;
            if (form == null)
            {
                Trace.WriteLine(message);
            }
            else if (form.IsHandleCreated && form.InvokeRequired)
            {
                form.Invoke(new MethodInvoker(delegate { form.ShowNotification(message, icon, commands); }));
            }
            else
            {
                form.ShowNotification(message, icon, commands);
            }
        }

        #endregion
    }
}

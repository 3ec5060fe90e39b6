/*
 * Joins the Windows clipboard viewer chain for the main form and turns clipboard notifications
 * into ImageCopied or ImageRemoved events. Register must run first, with the form whose messages
 * are then passed to FilterMessage. The next viewer's handle is kept in static state and updated
 * as the chain changes.
 */
using System;
using System.Windows.Forms;

using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.Helpers;


namespace PelvoTo.Uploader
{
    static class ClipboardImageMonitor
    {
        #region Events

        public static event VoidDelegate ImageCopied;
        public static event VoidDelegate ImageRemoved;

        #endregion

        #region Interop

        /// <summary>
        /// Set by Register and never cleared in this class, so Register can succeed only once per
        /// run.
        /// </summary>
        static bool _isRegistered = false;

        static IntPtr _nextClipboardViewer;

        #endregion

        #region public static methods      

        public static void Register(Form mainForm)
        {
            if (_isRegistered)
            {
                throw new InvalidOperationException(Resources.HotKeysWasAlreadyRegistered);
            }

            _nextClipboardViewer = NativeCodeHelper.SetClipboardViewer(mainForm.Handle);
            _isRegistered = true;
        }

        /// <summary>
        /// process message
        /// </summary>
        public static bool FilterMessage(Message m)
        {
            switch (m.Msg)
            {
                // Raises one of the two events depending on whether the clipboard now holds an
                // image. It then forwards the message so later viewers in the chain are still
                // notified.
                case NativeCodeHelper.WM_DRAWCLIPBOARD:
                    if (Clipboard.ContainsImage())
                    {
                        CallImageCopied();
                    }
                    else
                    {
                        CallImageRemoved();
                    }
                    NativeCodeHelper.SendMessage(_nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    break;

                case NativeCodeHelper.WM_CHANGECBCHAIN:
                    // WParam is the window leaving the chain and LParam the one after it. If the
                    // leaving window is our successor, we link to its successor; otherwise the
                    // notice is passed on.
                    if (m.WParam == _nextClipboardViewer)
                    {
                        _nextClipboardViewer = m.LParam;
                    }
                    else
                    {
                        NativeCodeHelper.SendMessage(_nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    }
                    break;
            }
            return false;
        }

        private static void CallImageCopied()
        {
            if (ImageCopied != null)
            {
                ImageCopied();
            }
        }

        private static void CallImageRemoved()
        {
            if (ImageRemoved != null)
            {
                ImageRemoved();
            }
        }

        #endregion
    }
}

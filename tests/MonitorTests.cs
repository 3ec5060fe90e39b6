/*
 * Feeds window messages, addressed to the main window's handle, straight to the static
 * FilterMessage methods of ClipboardImageMonitor and HotKeys. It then checks their effects: the
 * clipboard command's enabled state, the private next-viewer handle read by reflection, and the
 * command that a hot-key id runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using PelvoTo.Uploader;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.UI;
using Xunit;

namespace PelvoTo.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Wraps both parameters as IntPtr, so handles and hot-key ids can be passed as plain
        /// numbers.
        /// </summary>
        static Message Message(int msg, long wParam, long lParam)
        {
            return System.Windows.Forms.Message.Create(TestHost.Form.Handle, msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        [Fact]
        public void ClipboardChangeRaisesCopiedOrRemovedAndTheClipboardCommandFollows()
        {
            AbstractCommand command = CommandProvider.Instance.GetCommand<UploadFromClipboardCommand>();
            // Stays null until CommandStateChanged fires; each raise records the command's Enabled
            // flag.
            bool? enabled = null;
            CommandStateChangedDelegate changed = c => enabled = c.Enabled;
            command.CommandStateChanged += changed;
            try
            {
                // Clipboard and monitor calls run on the window's STA thread; an image on the
                // clipboard enables the command, text disables it.
                TestHost.Ui(() =>
                {
                    Clipboard.SetImage(new System.Drawing.Bitmap(8, 8));
                    ClipboardImageMonitor.FilterMessage(Message(NativeCodeHelper.WM_DRAWCLIPBOARD, 0, 0));
                });
                Assert.True(enabled);

                TestHost.Ui(() =>
                {
                    Clipboard.SetText("no image");
                    ClipboardImageMonitor.FilterMessage(Message(NativeCodeHelper.WM_DRAWCLIPBOARD, 0, 0));
                });
                Assert.False(enabled);
            }
            finally
            {
                // The command is the shared instance from CommandProvider, so the handler is
                // removed whatever the asserts do.
                command.CommandStateChanged -= changed;
            }
        }

        [Fact]
        public void ChainChangeRelinksPastTheLeavingViewerAndForwardsOtherwise()
        {
            FieldInfo next = typeof(ClipboardImageMonitor).GetField("_nextClipboardViewer", BindingFlags.Static | BindingFlags.NonPublic);
            IntPtr current = (IntPtr)next.GetValue(null);

            // WM_CHANGECBCHAIN carries the leaving viewer in wParam and the one after it in
            // lParam; a handle other than the stored next viewer leaves the field unchanged.
            ClipboardImageMonitor.FilterMessage(Message(NativeCodeHelper.WM_CHANGECBCHAIN, current.ToInt64() + 1, 77));
            Assert.Equal(current, next.GetValue(null));

            // When the stored next viewer leaves, its successor 77 takes its place; the real
            // handle is put back afterwards.
            ClipboardImageMonitor.FilterMessage(Message(NativeCodeHelper.WM_CHANGECBCHAIN, current.ToInt64(), 77));
            Assert.Equal(new IntPtr(77), next.GetValue(null));
            next.SetValue(null, current);
        }

        [Fact]
        public void HotKeyMessageRunsItsCommand()
        {
            // Maps hot-key ids to command types; the loop picks out the id registered for the
            // region command.
            Dictionary<int, Type> commands = (Dictionary<int, Type>)typeof(HotKeys).GetField("_commands", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            int id = -1;
            foreach (KeyValuePair<int, Type> pair in commands)
            {
                if (pair.Value == typeof(UploadCustomRegionCommand))
                {
                    id = pair.Key;
                }
            }
            Assert.Equal(2, commands.Count);
            // The test expects id 1 to go unhandled and return false, while the region command's
            // id is handled.
            Assert.False(TestHost.Ui(() => HotKeys.FilterMessage(Message(NativeCodeHelper.WM_HOTKEY, 1, 0))));

            Assert.True(TestHost.Ui(() => HotKeys.FilterMessage(Message(NativeCodeHelper.WM_HOTKEY, id, 0))));
            SelectPrintScreenAreaMainForm selector = TestHost.WaitForOpenForm<SelectPrintScreenAreaMainForm>();
            // Cancel is clicked on the selector's own thread, and waiting for it to close keeps
            // later tests from finding it still open.
            selector.Invoke(new MethodInvoker(((Button)selector.CancelButton).PerformClick));
            TestHost.WaitFor(() => TestHost.FindOpenForm<SelectPrintScreenAreaMainForm>() == null);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader
{
    /// <summary>
    /// Registers the global hot keys the commands show (Ctrl+Shift+U, Ctrl+PrtScr) on a window
    /// and runs their commands on WM_HOTKEY.
    /// </summary>
    static class HotKeys
    {
        #region Fields

        static IntPtr _handle = IntPtr.Zero;

        /// <summary>
        /// Hot-key id (a global atom) to the command it runs.
        /// </summary>
        static Dictionary<int, Type> _commands = new Dictionary<int, Type>();

        #endregion

        #region public static methods

        /// <summary>
        /// The form's window procedure must pass its messages to FilterMessage.
        /// </summary>
        public static void Register(Form mainForm)
        {
            if (_handle != IntPtr.Zero)
            {
                throw new InvalidOperationException(Resources.HotKeysWasAlreadyRegistered);
            }
            _handle = mainForm.Handle;
            RegisterKey(ModifierKey.MOD_CONTROL | ModifierKey.MOD_SHIFT, Keys.U, typeof(UploadFromClipboardCommand));
            RegisterKey(ModifierKey.MOD_CONTROL, Keys.PrintScreen, typeof(UploadCustomRegionCommand));
        }

        public static void Unregister()
        {
            if (_handle == IntPtr.Zero)
            {
                throw new InvalidOperationException(Resources.HotKeysWasNotRegistered);
            }
            foreach (int id in _commands.Keys)
            {
                NativeCodeHelper.UnregisterHotKey(_handle, id);
                NativeCodeHelper.GlobalDeleteAtom((ushort)id);
            }
            _commands.Clear();
            _handle = IntPtr.Zero;
        }

        /// <summary>
        /// Runs the command of a WM_HOTKEY message; true when the message was one of ours.
        /// </summary>
        public static bool FilterMessage(Message m)
        {
            Type commandType;
            if (m.Msg == NativeCodeHelper.WM_HOTKEY && _commands.TryGetValue(m.WParam.ToInt32(), out commandType))
            {
                CommandProvider.Instance.ExecuteCommand(commandType);
                return true;
            }
            return false;
        }

        #endregion

        #region private static methods

        private static void RegisterKey(ModifierKey modifiers, Keys key, Type commandType)
        {
            ushort id = NativeCodeHelper.GlobalAddAtom(string.Format("PelvoToUploader_{0}_{1}", modifiers, key));
            if (id == 0 || !NativeCodeHelper.RegisterHotKey(_handle, id, modifiers, key))
            {
                throw new UploaderException(Resources.HotKeysCouldNotBeRegistered);
            }
            _commands.Add(id, commandType);
        }

        #endregion
    }
}

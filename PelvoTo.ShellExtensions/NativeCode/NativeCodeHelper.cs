/*
 * Declares the two Win32 calls the shell menu needs: DragQueryFile counts and reads the paths in a
 * drop handle, and InsertMenuItem adds an item to a menu.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace PelvoTo.ShellExtensions.NativeCode
{
    static class NativeCodeHelper
    {
        [DllImport("shell32")]
        public static extern uint DragQueryFile(IntPtr hDrop, uint iFile, [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, uint cch);
 
        [DllImport("user32")]
        public static extern int InsertMenuItem(IntPtr hmenu, uint uposition, uint uflags, ref MENUITEMINFO mii);
    }
}

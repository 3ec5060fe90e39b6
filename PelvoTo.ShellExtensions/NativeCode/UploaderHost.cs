/*
 * Declares the COM interfaces, structures and constants the context-menu handler uses to talk to
 * the Windows shell. The shell passes a data object to IShellExtInit.Initialize. The handler fills
 * a FORMATETC asking for CF_HDROP and gets back a STGMEDIUM whose hGlobal is the drop handle.
 * IContextMenu.QueryContextMenu receives CMF flags, and a MENUITEMINFO built from MIIM and MF
 * values goes to InsertMenuItem. InvokeCommand gets a pointer that is read as INVOKECOMMANDINFO.
 * The structures use default sequential layout, so their field order must match the native one.
 */
using System;
using System.Runtime.InteropServices;

namespace PelvoTo.ShellExtensions.NativeCode
{
    #region FORMATETC structure
    /// <summary>
    /// Request descriptor for IDataObject.GetData; a zero ptd means no target device.
    /// </summary>
    internal struct FORMATETC
    {
        public CLIPFORMAT cfFormat;
        public System.IntPtr ptd;
        public System.Runtime.InteropServices.ComTypes.DVASPECT dwAspect;
        public int lindex;
        public System.Runtime.InteropServices.ComTypes.TYMED tymed;
    }
    #endregion

    #region CLIPFORMAT enumeration
    /// <summary>
    /// Clipboard formats; the native field is a WORD.
    /// </summary>
    internal enum CLIPFORMAT : ushort
    {
        /// <summary>
        /// 15 is the Win32 value of CF_HDROP, the format that holds a list of selected or dropped
        /// file paths.
        /// </summary>
        CF_HDROP = 15
    }
    #endregion

    #region MENUITEMINFO structure
    /// <summary>
    /// Field order and types must follow the native MENUITEMINFO layout passed to
    /// InsertMenuItem.
    /// </summary>
    internal struct MENUITEMINFO
    {
        public uint cbSize;
        public uint fMask;
        public uint fType;
        public uint fState;
        public uint wID;
        public IntPtr hSubMenu;
        public IntPtr hbmpChecked;
        public IntPtr hbmpUnchecked;
        public IntPtr dwItemData;
        /// <summary>
        /// Marshaled as a pointer to an ANSI string, which matches the ANSI InsertMenuItem entry
        /// point the import resolves to; with MF.STRING in fType it is the item text.
        /// </summary>
        public string dwTypeData;
        public uint cch;
        public IntPtr hbmpItem;
    }
    #endregion

    #region Shell Interfaces

    #region IShellExtInit

    /// <summary>
    /// The Guid is the interface's IID. PreserveSig keeps the HRESULT as the int return instead of
    /// turning failures into exceptions.
    /// </summary>
    [ComImport, Guid("000214e8-0000-0000-c000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellExtInit
    {
        [PreserveSig]
        int Initialize(IntPtr pidlFolder, IntPtr lpdobj, IntPtr hKeyProgID);
    }

    #endregion

    #region IDataObject COM Interface -- needed to work with shell transfer mechanism

    /// <summary>
    /// ComImport interfaces map methods to vtable slots by declaration order, so every method must
    /// stay in its place even though only GetData is called.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000010e-0000-0000-C000-000000000046")]
    internal interface IDataObject
    {
        [PreserveSig]
        int GetData(ref FORMATETC format, ref STGMEDIUM medium);
        [PreserveSig]
        void GetDataHere(int a, ref STGMEDIUM b);
        [PreserveSig]
        int QueryGetData(int a);
        [PreserveSig]
        int GetCanonicalFormatEtc(int a, ref int b);
        [PreserveSig]
        int SetData(int a, int b, int c);
        [PreserveSig]
        int EnumFormatEtc(uint a, ref object b);
        [PreserveSig]
        int DAdvise(int a, uint b, object c, ref uint d);
        [PreserveSig]
        int DUnadvise(uint a);
        [PreserveSig]
        int EnumDAdvise(ref object a);
    }

    #endregion

    #region IContextMenu interface

    /// <summary>
    /// Bits of uFlags in QueryContextMenu; the handler tests the low four bits against CMF_NORMAL
    /// and also tests the CMF_EXPLORE bit.
    /// </summary>
    internal enum CMF : uint
    {
        CMF_NORMAL = 0x00000000,
        CMF_DEFAULTONLY = 0x00000001,
        CMF_VERBSONLY = 0x00000002,
        CMF_EXPLORE = 0x00000004,
        CMF_NOVERBS = 0x00000008,
        CMF_CANRENAME = 0x00000010,
        CMF_NODEFAULT = 0x00000020,
        CMF_INCLUDESTATIC = 0x00000040,
        CMF_RESERVED = 0xffff0000 // View specific
    }

    /// <summary>
    /// uFlags values for GetCommandString; the unsuffixed names alias the ANSI ones, and UNICODE
    /// equals VERBW.
    /// </summary>
    internal enum GCS : uint
    {
        VERBA = 0x00000000,
        HELPTEXTA = 0x00000001,
        VALIDATEA = 0x00000002,
        VERB = VERBA,
        HELPTEXT = HELPTEXTA,
        VALIDATE = VALIDATEA,
        VERBW = 0x00000004,
        HELPTEXTW = 0x00000005,
        VALIDATEW = 0x00000006,
        UNICODE = VERBW
    }

    /// <summary>
    /// Several names share a value (INSERT, BYCOMMAND, ENABLED, UNCHECKED, STRING and UNHILITE are
    /// all 0), so a value cannot be mapped back to a single flag name.
    /// </summary>
    internal enum MF : uint
    {
        INSERT = 0x00000000,
        CHANGE = 0x00000080,
        APPEND = 0x00000100,
        DELETE = 0x00000200,
        REMOVE = 0x00001000,
        BYCOMMAND = 0x00000000,
        BYPOSITION = 0x00000400,
        SEPARATOR = 0x00000800,
        ENABLED = 0x00000000,
        GRAYED = 0x00000001,
        DISABLED = 0x00000002,
        UNCHECKED = 0x00000000,
        CHECKED = 0x00000008,
        USECHECKBITMAPS = 0x00000200,
        STRING = 0x00000000,
        BITMAP = 0x00000004,
        OWNERDRAW = 0x00000100,
        POPUP = 0x00000010,
        MENUBARBREAK = 0x00000020,
        MENUBREAK = 0x00000040,
        UNHILITE = 0x00000000,
        HILITE = 0x00000080,
        DEFAULT = 0x00001000,
        SYSMENU = 0x00002000,
        HELP = 0x00004000,
        RIGHTJUSTIFY = 0x00004000,
        MOUSESELECT = 0x00008000
    }

    /// <summary>
    /// fMask bits of MENUITEMINFO that say which of its fields are valid.
    /// </summary>
    internal enum MIIM : uint
    {
        STATE = 0x00000001,
        ID = 0x00000002,
        SUBMENU = 0x00000004,
        CHECKMARKS = 0x00000008,
        TYPE = 0x00000010,
        DATA = 0x00000020,
        STRING = 0x00000040,
        BITMAP = 0x00000080,
        FTYPE = 0x00000100
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214e4-0000-0000-c000-000000000046")]
    internal interface IContextMenu
    {
        [PreserveSig]
        int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags);
        [PreserveSig]
        int InvokeCommand(IntPtr pici);
        [PreserveSig]
        int GetCommandString(IntPtr idcmd, uint uflags, IntPtr reserved, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder commandString, uint cch);
    }

    #endregion

    /// <summary>
    /// Read from the pointer given to InvokeCommand; verb holds the chosen item's offset from
    /// idCmdFirst.
    /// </summary>
    internal struct INVOKECOMMANDINFO
    {
        public uint cbSize;
        public uint fMask;
        public IntPtr wnd;
        public int verb;
        [MarshalAs(UnmanagedType.LPStr)]
        public string parameters;
        [MarshalAs(UnmanagedType.LPStr)]
        public string directory;
        public int Show;
        public uint HotKey;
        public IntPtr hIcon;
    }

    #endregion

    /// <summary>
    /// Root class needed for interoperability.
    /// </summary>
    public struct STGMEDIUM
    {
        /// <summary>
        /// GetData fills tymed with the storage kind and hGlobal with the handle; the handler reads
        /// only hGlobal.
        /// </summary>
        public uint tymed;
        public IntPtr hGlobal;
        public uint pUnkForRelease;
    }
}

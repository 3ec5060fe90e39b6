/*
 * Implements an Explorer context-menu handler that offers an upload item only when every selected
 * file has an image extension. The shell first calls Initialize, which stores the drop handle
 * taken from the data object. QueryContextMenu then reads the paths from that handle into
 * fileNames and inserts one item. InvokeCommand later starts the uploader program with those
 * paths, so instance state flows through the three calls in that order. Static members register
 * the assembly for COM and the GAC, write the shell registry keys and look up the install folder.
 * Failures inside their try blocks are written to the event log instead of being returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;

using System.EnterpriseServices.Internal;
using PelvoTo.ShellExtensions.NativeCode;

namespace PelvoTo.ShellExtensions
{
    /// <summary>
    /// The Guid is the CLSID the shell creates; it must equal the guid string field that
    /// RegisterServer writes to the registry.
    /// </summary>
    [ComVisible(true), Guid("BD4A1CA3-1708-44b3-BC7D-351088FF484F")]
    public class UploaderShellMenu : IShellExtInit, IContextMenu
    {
        #region Fields
        /// <summary>
        /// Paths of the current selection; each QueryContextMenu clears and refills it, and
        /// InvokeCommand reads it.
        /// </summary>
        protected List<string> fileNames = new List<string>();
        /// <summary>
        /// HDROP taken from the data object's HGLOBAL in Initialize and read by DragQueryFile; it
        /// stays zero until Initialize stores a handle.
        /// </summary>
        protected IntPtr m_hDrop = IntPtr.Zero;
        protected string m_fileName;
        private static string _productName = "Pict.comn Uploader";
        /// <summary>
        /// The item's check-mark bitmap, made on the first menu and shared by every later one.
        /// </summary>
        private static IntPtr _menuBitmap = IntPtr.Zero;
        #endregion

        #region Implementation IContextMenu
        /// <summary>
        /// Returns an HRESULT whose code part is the number of command ids taken. It returns 0 when
        /// the item is hidden, and 2 after inserting an item at offset 1, which reserves offsets 0
        /// and 1.
        /// </summary>
        int IContextMenu.QueryContextMenu(IntPtr hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, uint uFlags)
        {
            LogDebugInfo("IContextMenu.QueryContextMenu()");
            try
            {
                // The 0x000F mask keeps the low option bits. For example, uFlags 0x4 (CMF_EXPLORE)
                // gives 4, which is not CMF_NORMAL, but it passes the second test; 0x1
                // (CMF_DEFAULTONLY) fails both tests, and no item is added.
                if ((uFlags & 0x000F) == (uint)CMF.CMF_NORMAL || (uFlags & (uint)CMF.CMF_EXPLORE) != 0)
                {
                    // An index of 0xFFFFFFFF asks DragQueryFile for the number of files instead of
                    // a path.
                    uint fileCount = NativeCodeHelper.DragQueryFile(m_hDrop, 0xFFFFFFFF, null, 0);
                    fileNames.Clear();
                    if (fileCount > 0)
                    {
                        // One non-image file in the selection hides the item for the whole
                        // selection; names already added stay in fileNames until the next query.
                        for (uint i = 0; i < fileCount; i++)
                        {
                            StringBuilder fileName = new StringBuilder(1024);
                            // Copies the path at index i into the 1024-character buffer.
                            NativeCodeHelper.DragQueryFile(m_hDrop, i, fileName, (uint)(fileName.Capacity + 1));
                            if (!IsImageExtension(fileName.ToString()))
                            {
                                return 0;
                            }
                            fileNames.Add(fileName.ToString());
                        }
                    }
                    else
                    {
                        // An empty selection adds no item and reports zero ids used.
                        return 0;
                    }
                    
                    MENUITEMINFO mii = new MENUITEMINFO();
                    mii.cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO));
                    // TYPE with MF.STRING makes dwTypeData the item text, CHECKMARKS makes the
                    // menu use hbmpChecked and hbmpUnchecked, and ID and STATE mark wID and fState
                    // as set.
                    mii.fMask = (uint)MIIM.TYPE | (uint)MIIM.CHECKMARKS | (uint)MIIM.ID | (uint)MIIM.STATE;
                    mii.fType = (uint)MF.STRING;
                    // Pre-increment makes the id idCmdFirst + 1, offset 1, which is the value
                    // InvokeCommand checks in verb and the reason the method returns 2.
                    mii.wID = ++idCmdFirst;
                    mii.dwTypeData = "Upload to Pict.com";
                    mii.fState = (uint)MF.ENABLED;

                    // GetHbitmap returns a new GDI handle each call, so only the first menu makes
                    // one and the later ones share it; the menu does not own it.
                    if (_menuBitmap == IntPtr.Zero)
                    {
                        Bitmap bmp = global::ShellExtensions.Resources.MainIcon;

                        if (Environment.OSVersion.Version.Major >= 6) // Windows Vista or higher
                        {
                            // Pixels whose color equals Color.Transparent become transparent
                            // before GetHbitmap creates the GDI copy, so the Bitmap can be
                            // disposed right after while the handle stays usable.
                            bmp.MakeTransparent(Color.Transparent);
                        }

                        _menuBitmap = bmp.GetHbitmap();
                        bmp.Dispose();
                    }
                    // Using one handle for both states shows the image beside the item whether or
                    // not it is checked.
                    mii.hbmpUnchecked = _menuBitmap;
                    mii.hbmpChecked = _menuBitmap;

                    // The 1 is fByPosition, so iMenu is a position in hMenu, the slot the shell
                    // offered.
                    NativeCodeHelper.InsertMenuItem(hMenu, iMenu, /*fByPosition*/ 1, ref mii);
                }
            }
            catch (Exception e)
            {
                // After logging, control still reaches return 2.
                EventLog.WriteEntry(_productName, e.ToString());
            }
            return 2;
        }

        /// <summary>
        /// Answers only the ANSI verb and help-text requests; Unicode and validate requests leave
        /// the buffer untouched. The return value is 1, a success HRESULT, for every flag value.
        /// </summary>
        int IContextMenu.GetCommandString(IntPtr idCmd, uint uFlags, IntPtr pwReserved, StringBuilder commandString, uint cchMax)
        {
            LogDebugInfo("IContextMenu.GetCommandString()"); 
            switch (uFlags)
            {
                case (uint)GCS.VERBA:
                    commandString.Append("...");
                    break;
                case (uint)GCS.HELPTEXTA:
                    commandString.Append("...");
                    break;
            }
            return 1; // MAKE_HRESULT(SEVERITY_SUCCESS, FACILITY_NULL, USHORT(1)); 
        }

        int IContextMenu.InvokeCommand(IntPtr pici)
        {
            LogDebugInfo("IContextMenu.InvokeCommand");
            try
            {
                // fileNames is filled by QueryContextMenu, so nothing is launched if the menu was
                // never built or the selection was rejected. The verb is the offset of the chosen
                // item from idCmdFirst, 1 for this one, or a pointer to a verb string.
                INVOKECOMMANDINFO info = (INVOKECOMMANDINFO)Marshal.PtrToStructure(pici, typeof(INVOKECOMMANDINFO));
                // Example: for a selection of C:\a.jpg and C:\b.png, verb 1 builds files
                // "C:\a.jpg" "C:\b.png" with a trailing space; quoting each path keeps paths with
                // spaces intact.
                if (info.verb == 1 && fileNames != null && fileNames.Count > 0)
                {
                    string args = "files ";
                    foreach (string fileName in fileNames)
                    {
                        args += String.Format("\"{0}\" ", fileName);
                    }
                    // The program path is the install folder from the registry plus a fixed file
                    // name; an empty install path leaves only the backslash and the name.
                    Process.Start(AssemblyInstallPath + "\\Pict.com Image Uploader", args);
                }
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(_productName, e.ToString());
            }

            // MAKE_HRESULT(SEVERITY_SUCCESS, FACILITY_NULL, USHORT(1)); 
            return 1;
        }

        /// <summary>
        /// Suffix test on the lowercased path, with extensions stored without a dot. For example,
        /// C:\Pics\Cat.JPEG lowercases to c:\pics\cat.jpeg, misses jpg, gif and png, and matches
        /// jpeg.
        /// </summary>
        private bool IsImageExtension(string path)
        {
            string lowerPath = path.ToLower();
            foreach (string imageExt in SupportedImageExtensions)
            {
                if (lowerPath.EndsWith(imageExt))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new list on every get, so a caller that edits the result does not change what
        /// later calls see.
        /// </summary>
        public static List<string> SupportedImageExtensions
        {
            get
            {
                return new List<string>(new string[] { "jpg", "gif", "png", "jpeg" });
            }
        }
        #endregion

        #region Implementation IShellExtInit
        /// <summary>
        /// Returns 1 on every path, including when lpdobj is zero, in which case m_hDrop is left as
        /// it was.
        /// </summary>
        int IShellExtInit.Initialize(IntPtr pidlFolder, IntPtr lpdobj, IntPtr hKeyProgID)
        {
            LogDebugInfo("IShellExtInit.Initialize");
            try
            {
                if (lpdobj == IntPtr.Zero)
                {
                    return 1;
                }

                IDataObject dObj = (IDataObject)Marshal.GetObjectForIUnknown(lpdobj);

                FORMATETC formatetc = new FORMATETC();

                formatetc.cfFormat = CLIPFORMAT.CF_HDROP; // We need file system contents only
                formatetc.ptd = IntPtr.Zero;
                formatetc.dwAspect = System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT;
                // lindex -1 asks for all of the data, and TYMED_HGLOBAL asks for it in a global
                // memory handle.
                formatetc.lindex = -1;
                formatetc.tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL;

                STGMEDIUM medium = new STGMEDIUM();
                dObj.GetData(ref formatetc, ref medium);

                // For CF_HDROP that HGLOBAL is the HDROP that DragQueryFile reads in
                // QueryContextMenu.
                m_hDrop = medium.hGlobal;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(_productName, e.ToString());
            }

            return 1;
        }
        #endregion
        #region Registration/Unregistration

        /// <summary>
        /// Registers the assembly for COM, which runs RegisterServer through its
        /// ComRegisterFunction attribute, then installs it in the global assembly cache; errors are
        /// logged with the assembly path.
        /// </summary>
        public static void Register()
        {
            LogDebugInfo("COM and GAC Registration");
            Assembly asm = Assembly.GetAssembly(typeof(UploaderShellMenu));
            String asmPath = asm.Location;

            try
            {
                Publish publishAsm = new Publish();

                publishAsm.RegisterAssembly(asmPath);
                publishAsm.GacInstall(asmPath);
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(_productName, String.Format("File location: '{0}'\n\r{1}", asmPath ?? String.Empty, e.ToString()));
            }
        }
        
                
        /// <summary>
        /// Reads InstallPath from the uploader's HKLM Settings key, trying the WOW6432node path
        /// when the plain one is missing. It returns an empty string after logging when neither key
        /// opens or a read throws, and null when the key exists but lacks that value.
        /// </summary>
        public static string AssemblyInstallPath
        {
            get
            {
                try
                {                    
                    RegistryKey localMachine = Registry.LocalMachine;
                    const string keyName = @"Software\Pict.com Uploader\Settings";
                    const string keyName64bit = @"Software\WOW6432node\Pict.com Uploader\Settings";

                    RegistryKey regKey = localMachine.OpenSubKey(keyName, RegistryKeyPermissionCheck.ReadSubTree);
                    if (regKey == null)
                    {
                        regKey = localMachine.OpenSubKey(keyName64bit, RegistryKeyPermissionCheck.ReadSubTree);
                        if (regKey == null)
                        {
                            throw new ApplicationException("'" + @"HKLM\" + keyName + @"\' registry key could not be found. Probably application was not correctly installed.");
                        }
                    }
                    // using closes the key once the value is read, whether the read returns or
                    // throws.
                    using (regKey)
                    {
                        return (String)regKey.GetValue("InstallPath");
                    }
                }
                catch (Exception e)
                {
                    EventLog.WriteEntry(_productName, e.ToString());
                }

                return String.Empty;
            }
        }


        /// <summary>
        /// Reverses Register by removing the COM registration, which runs UnregisterServer, and
        /// then the GAC entry; any failure is logged.
        /// </summary>
        public static void UnRegister()
        {
            LogDebugInfo("COM and GAC UnRegistration");

            Assembly asm = Assembly.GetAssembly(typeof(UploaderShellMenu));
            String asmPath = asm.Location;

            try
            {
                Publish publishAsm = new Publish();

                publishAsm.UnRegisterAssembly(asmPath);
                publishAsm.GacRemove(asmPath);
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(_productName, e.ToString());
            }
        }

        /// <summary>
        /// Adds the CLSID to the shell's approved-extensions list and registers it under
        /// HKCR\*\shellex\ContextMenuHandlers, so the shell offers the handler for files of every
        /// type; the image filtering happens later in QueryContextMenu.
        /// </summary>
        [ComRegisterFunction]
        private static void RegisterServer(String keyName)
        {
            LogDebugInfo("RegisterServer");

            try
            {
                RegistryKey localKey;
                localKey = Registry.LocalMachine;
                RegistryKey rKey;

                // Opened for writing, so this needs write access to HKLM; because both keys share
                // one try, a failure here also skips the HKCR key.
                rKey = localKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Shell Extensions\\Approved", true);

                rKey.SetValue(guid, "PelvoToUploader");
                rKey.Flush();
                rKey.Close();

                localKey = Registry.ClassesRoot;
                rKey = localKey.CreateSubKey("*\\shellex\\ContextMenuHandlers\\PelvoToUploader");
                rKey.Flush();
                // The default value, set by passing a null name, holds the CLSID string that
                // points the shell to the COM class.
                rKey.SetValue(null, guid);

                rKey.Flush();
                rKey.Close();
                LogDebugInfo("Registered");
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(_productName, e.ToString());
            }
        }

        /// <summary>
        /// Both removals share one try, so if the approved value is already gone, DeleteValue
        /// throws and the HKCR handler key is left in place.
        /// </summary>
        [ComUnregisterFunction]
        private static void UnregisterServer(String keyName)
        {
            LogDebugInfo("UnregisterServer");

            try
            {
                RegistryKey localKey;
                localKey = Registry.LocalMachine;
                RegistryKey rKey;

                rKey = localKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Shell Extensions\\Approved", true);
                rKey.DeleteValue(guid);
                rKey.Close();


                localKey = Registry.ClassesRoot;
                localKey.DeleteSubKey("*\\shellex\\ContextMenuHandlers\\PelvoToUploader");
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(_productName, e.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Same CLSID as the class's Guid attribute, written in braces for the registry; the two
        /// must be changed together.
        /// </summary>
        protected static String guid = "{BD4A1CA3-1708-44b3-BC7D-351088FF484F}";
        #region ==============  Private Methods ===============

        private static void LogDebugInfo(string message)
        {
        }

        #endregion
    }
}

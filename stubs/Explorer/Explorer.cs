// Stand-in for Windows Explorer, the host of the shell extension: it does Explorer's part and no
// more. Given files, it points the installer's InstallPath at a launcher of the program, hands
// the selection to UploaderShellMenu as a DROPFILES block behind a native IDataObject, builds the
// context menu and, when the extension added its item, clicks it. "register" / "unregister" run
// the class's [ComRegisterFunction] / [ComUnregisterFunction] as regasm would.
// Usage: mono Explorer.exe FILE... | register | unregister
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using PelvoTo.ShellExtensions;

namespace PelvoTo.Stubs
{
    static class Explorer
    {
        const string ApprovedKey = @"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";
        const string HandlerKey = @"*\shellex\ContextMenuHandlers\PelvoToUploader";
        const ushort CF_HDROP = 15;

        delegate int QueryInterfaceDelegate(IntPtr self, ref Guid iid, out IntPtr ppv);
        delegate int RefCountDelegate(IntPtr self);
        delegate int GetDataDelegate(IntPtr self, IntPtr formatetc, IntPtr medium);

        static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        static readonly Guid IID_IDataObject = new Guid("0000010e-0000-0000-C000-000000000046");
        static IntPtr _hDrop;
        static Delegate[] _keepAlive;

        static int Main(string[] args)
        {
            if (args.Length == 1 && (args[0] == "register" || args[0] == "unregister"))
            {
                Register(args[0] == "register");
                return 0;
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Explorer.exe FILE... | register | unregister");
                return 2;
            }
            WriteInstallPath();

            Type type = typeof(UploaderShellMenu);
            object menu = Activator.CreateInstance(type);
            Type shellExtInit = type.Assembly.GetType("PelvoTo.ShellExtensions.NativeCode.IShellExtInit");
            Type contextMenu = type.Assembly.GetType("PelvoTo.ShellExtensions.NativeCode.IContextMenu");

            shellExtInit.GetMethod("Initialize").Invoke(menu, new object[] { IntPtr.Zero, CreateDataObject(args), IntPtr.Zero });

            // The stand-in's InsertMenuItem keeps { int count; uint id; IntPtr bitmap; } for a menu
            // handle: the count of its items and the id of the last one.
            IntPtr hMenu = Marshal.AllocHGlobal(8 + IntPtr.Size);
            Marshal.WriteInt32(hMenu, 0);
            contextMenu.GetMethod("QueryContextMenu").Invoke(menu, new object[] { hMenu, 0u, 0u, 0x7FFFu, 0u });
            if (Marshal.ReadInt32(hMenu) == 0)
            {
                Console.WriteLine("no menu item added");
                return 1;
            }
            // A click hands over CMINVOKECOMMANDINFO { cbSize, fMask, hwnd, lpVerb, ... } with the
            // item's offset from idCmdFirst (0 here) as lpVerb.
            IntPtr invoke = Marshal.AllocHGlobal(64);
            Marshal.Copy(new byte[64], 0, invoke, 64);
            Marshal.WriteInt32(invoke, 0, 16 + 5 * IntPtr.Size);
            Marshal.WriteIntPtr(invoke, 8 + IntPtr.Size, (IntPtr)Marshal.ReadInt32(hMenu, 4));
            contextMenu.GetMethod("InvokeCommand").Invoke(menu, new object[] { invoke });
            return 0;
        }

        /// <summary>
        /// What the installer leaves: InstallPath names a folder with a launcher of the program.
        /// </summary>
        static void WriteInstallPath()
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string launcher = Path.Combine(folder, "Pict.com Image Uploader");
            File.WriteAllText(launcher, "#!/bin/sh\nexec mono \"$(dirname \"$0\")/Pict.com Image Uploader.exe\" \"$@\"\n");
            Process.Start("chmod", "+x \"" + launcher + "\"").WaitForExit();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Pict.com Uploader\Settings"))
            {
                // The extension adds "\Pict.com Image Uploader" to this path.
                key.SetValue("InstallPath", folder);
            }
        }

        /// <summary>
        /// A DROPFILES block (wide names, as Explorer writes them) behind a native IDataObject
        /// whose GetData hands it out for CF_HDROP.
        /// </summary>
        static IntPtr CreateDataObject(string[] files)
        {
            StringBuilder names = new StringBuilder();
            foreach (string file in files)
            {
                names.Append(Path.GetFullPath(file)).Append('\0');
            }
            names.Append('\0');
            byte[] nameBytes = Encoding.Unicode.GetBytes(names.ToString());
            _hDrop = Marshal.AllocHGlobal(20 + nameBytes.Length);
            Marshal.Copy(new byte[20], 0, _hDrop, 20);
            Marshal.WriteInt32(_hDrop, 0, 20);      // pFiles
            Marshal.WriteInt32(_hDrop, 16, 1);      // fWide
            Marshal.Copy(nameBytes, 0, _hDrop + 20, nameBytes.Length);

            _keepAlive = new Delegate[]
            {
                new QueryInterfaceDelegate(QueryInterface),
                new RefCountDelegate(self => 1),
                new RefCountDelegate(self => 1),
                new GetDataDelegate(GetData),
            };
            // IUnknown's three slots and IDataObject's nine; only GetData is ever called.
            IntPtr vtable = Marshal.AllocHGlobal(12 * IntPtr.Size);
            for (int i = 0; i < 12; i++)
            {
                Marshal.WriteIntPtr(vtable, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(_keepAlive[Math.Min(i, 3)]));
            }
            IntPtr dataObject = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(dataObject, vtable);
            return dataObject;
        }

        static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr ppv)
        {
            ppv = iid == IID_IUnknown || iid == IID_IDataObject ? self : IntPtr.Zero;
            return ppv == IntPtr.Zero ? unchecked((int)0x80004002) : 0;   // E_NOINTERFACE or S_OK
        }

        /// <summary>
        /// Fills STGMEDIUM { uint tymed; HGLOBAL hGlobal; ... } with the HDROP for CF_HDROP.
        /// </summary>
        static int GetData(IntPtr self, IntPtr formatetc, IntPtr medium)
        {
            if ((ushort)Marshal.ReadInt16(formatetc) != CF_HDROP)
            {
                return unchecked((int)0x80040064);   // DV_E_FORMATETC
            }
            Marshal.WriteInt32(medium, 0, 1);        // TYMED_HGLOBAL
            Marshal.WriteIntPtr(medium, IntPtr.Size, _hDrop);
            return 0;
        }

        /// <summary>
        /// As regasm: the class's CLSID key, then its own registration function; prints the
        /// shell keys they leave.
        /// </summary>
        static void Register(bool register)
        {
            Type type = typeof(UploaderShellMenu);
            string clsid = type.GUID.ToString("B").ToUpper();
            Registry.LocalMachine.CreateSubKey(ApprovedKey).Close();
            if (register)
            {
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
                {
                    key.SetValue(null, "mscoree.dll");
                    key.SetValue("Class", type.FullName);
                    key.SetValue("Assembly", type.Assembly.FullName);
                }
            }
            else
            {
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid, false);
            }
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.IsDefined(attribute, false))
                {
                    method.Invoke(null, new object[] { @"HKEY_CLASSES_ROOT\CLSID\" + clsid });
                }
            }

            using (RegistryKey approved = Registry.LocalMachine.OpenSubKey(ApprovedKey))
            {
                foreach (string name in approved.GetValueNames())
                {
                    Console.WriteLine(@"HKLM\{0}: {1} = {2}", ApprovedKey, name, approved.GetValue(name));
                }
            }
            using (RegistryKey handler = Registry.ClassesRoot.OpenSubKey(HandlerKey))
            {
                Console.WriteLine(@"HKCR\{0}: {1}", HandlerKey, handler == null ? "(none)" : handler.GetValue(null));
            }
        }
    }
}

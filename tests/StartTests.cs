using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using PelvoTo.ShellExtensions;
using PelvoTo.Stubs;
using PelvoTo.Uploader;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.UI;
using Xunit;

namespace PelvoTo.Tests
{
    public class StartTests
    {
        [Fact]
        public void UpdateCheckNotifiesANewerVersionWithItsLinkOnly()
        {
            UploadServer newer = new UploadServer(8643, "9.9.0.0");
            newer.Start();
            try
            {
                TestHost.Form._notificationCommands = new AbstractCommand[0];
                Settings.Default.UpdateUrl = "http://localhost:8643/update";
                UpdateChecker checker = new UpdateChecker();
                checker.Start();
                checker.Stop();
                OpenLinkCommand command = (OpenLinkCommand)Assert.Single(TestHost.Form._notificationCommands);
                Assert.Equal("http://localhost:8643/download", command._link.ToString());

                TestHost.Form._notificationCommands = new AbstractCommand[0];
                Settings.Default.UpdateUrl = "http://localhost:8642/update";
                checker = new UpdateChecker();
                checker.Start();
                checker.Stop();
                Assert.Empty(TestHost.Form._notificationCommands);
            }
            finally
            {
                newer.Stop();
            }
        }

        /// <summary>
        /// Exit's closing of the main window hides the tray icon and unregisters the hot keys; a
        /// later FormClosing handler cancels the exit so the window stays for the other tests.
        /// </summary>
        [Fact]
        public void ExitHidesTheTrayIconAndUnregistersTheHotKeys()
        {
            NotifyIcon icon = (NotifyIcon)typeof(MainForm).GetField("_notifyIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TestHost.Form);
            Dictionary<int, Type> hotKeys = (Dictionary<int, Type>)typeof(HotKeys).GetField("_commands", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            FormClosingEventHandler keepRunning = (sender, e) => e.Cancel = true;
            TestHost.Form.FormClosing += keepRunning;
            try
            {
                TestHost.Ui(() => CommandProvider.Instance.ExecuteCommand(typeof(ExitCommand)));
                Assert.False(icon.Visible);
                Assert.Empty(hotKeys);
            }
            finally
            {
                TestHost.Form.FormClosing -= keepRunning;
                TestHost.Ui(() =>
                {
                    icon.Visible = true;
                    HotKeys.Register(TestHost.Form);
                });
            }
        }

        /// <summary>
        /// The tray menu, built while the main window lacks the focus, offers Open.
        /// </summary>
        [Fact]
        public void TrayMenuOffersOpenWhileTheWindowLacksTheFocus()
        {
            ToolStripMenuItem open = TestHost.Ui(() => TestHost.Form._uiFactory.GetTrayMenuItem()[0]);
            Assert.False(TestHost.Ui(() => TestHost.Form.Focused));
            Assert.Equal("&Open", open.Text);
            Assert.True(open.Enabled);
        }

        /// <summary>
        /// Explorer (the stand-in) builds the shell menu for a selection and clicks its item; the
        /// program it starts with "files ..." uploads them.
        /// </summary>
        [Fact]
        public void ShellMenuStartsTheProgramWithTheSelectedImagesWhichItUploads()
        {
            UploadServer server = TestHost.Server;
            string home = Path.Combine(TestHost.Folder, "home");
            string first = TestHost.CreateImage("shell one.png", 20, 20);
            string second = TestHost.CreateImage("shell-two.jpg", 20, 20);
            string text = Path.Combine(TestHost.Folder, "shell.txt");
            File.WriteAllText(text, "no image");

            string output;
            Assert.Equal(1, Explorer(home, out output, first, text));
            Assert.DoesNotContain("Upload to Pict.com", output);

            Assert.Equal(0, Explorer(home, out output, first, second));
            Assert.Contains("Upload to Pict.com", output);
            string list = Path.Combine(home, ".config", "Pict.com Uploader", "uploads.xml");
            try
            {
                TestHost.WaitFor(() => File.Exists(list) && Regex.Matches(File.ReadAllText(list), "<State>Uploaded</State>").Count == 2);
            }
            finally
            {
                Process.Start("pkill", "-f \"Image Uploader.exe files\"").WaitForExit();
            }
            Assert.Contains("shell one.png", File.ReadAllText(list));
        }

        /// <summary>
        /// Each right-click builds a menu, and every one shows the bitmap the first made. A verb
        /// the shell runs on the selection by name reaches the handler too; only the offset of
        /// the menu's own item starts the program.
        /// </summary>
        [Fact]
        public void ShellMenuKeepsOneBitmapAndStartsTheProgramForItsItemOnly()
        {
            string folder = Path.Combine(TestHost.Folder, "install");
            string started = Path.Combine(folder, "started.txt");
            Directory.CreateDirectory(folder);
            string launcher = Path.Combine(folder, "Pict.com Image Uploader");
            File.WriteAllText(launcher, "#!/bin/sh\necho \"$@\" >> \"" + started + "\"\n");
            Process.Start("chmod", "+x \"" + launcher + "\"").WaitForExit();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Pict.com Uploader\Settings"))
            {
                key.SetValue("InstallPath", folder);
            }
            string image = TestHost.CreateImage("verb.png", 20, 20);

            UploaderShellMenu menu = new SelectionMenu(image);
            IntPtr bitmap = QueryContextMenu(menu);
            Assert.Equal(bitmap, QueryContextMenu(new SelectionMenu(image)));
            InvokeCommand(menu, Marshal.StringToHGlobalAnsi("open"));
            InvokeCommand(menu, (IntPtr)1);
            TestHost.WaitFor(() => File.Exists(started));
            Thread.Sleep(500);
            Assert.Equal(new[] { "files " + image }, File.ReadAllLines(started));
        }

        /// <summary>
        /// The shell extension with a selection of one file, as a DROPFILES block of ANSI names.
        /// </summary>
        class SelectionMenu : UploaderShellMenu
        {
            public SelectionMenu(string file)
            {
                byte[] names = Encoding.ASCII.GetBytes(file + "\0\0");
                m_hDrop = Marshal.AllocHGlobal(20 + names.Length);
                Marshal.Copy(new byte[20], 0, m_hDrop, 20);
                Marshal.WriteInt32(m_hDrop, 20);
                Marshal.Copy(names, 0, m_hDrop + 20, names.Length);
            }
        }

        static readonly Type ShellContextMenu = typeof(UploaderShellMenu).Assembly.GetType("PelvoTo.ShellExtensions.NativeCode.IContextMenu");

        /// <summary>
        /// Builds the menu; the Windows API stand-in keeps { int count; uint id; IntPtr bitmap; }
        /// for it. Returns the item's bitmap.
        /// </summary>
        static IntPtr QueryContextMenu(UploaderShellMenu menu)
        {
            IntPtr hMenu = Marshal.AllocHGlobal(16);
            Marshal.Copy(new byte[16], 0, hMenu, 16);
            ShellContextMenu.GetMethod("QueryContextMenu").Invoke(menu, new object[] { hMenu, 0u, 0u, 0x7FFFu, 0u });
            Assert.Equal(1, Marshal.ReadInt32(hMenu));
            return Marshal.ReadIntPtr(hMenu, 8);
        }

        /// <summary>
        /// Invokes a command given as CMINVOKECOMMANDINFO's lpVerb: an offset or a verb string.
        /// </summary>
        static void InvokeCommand(UploaderShellMenu menu, IntPtr verb)
        {
            IntPtr info = Marshal.AllocHGlobal(64);
            Marshal.Copy(new byte[64], 0, info, 64);
            Marshal.WriteIntPtr(info, 8 + IntPtr.Size, verb);
            ShellContextMenu.GetMethod("InvokeCommand").Invoke(menu, new object[] { info });
        }

        static int Explorer(string home, out string output, params string[] files)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "Explorer.exe") + "\" \"" + string.Join("\" \"", files) + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            using (Process process = Process.Start(start))
            {
                // The program it starts keeps the output open, so only Explorer's line is read.
                output = process.StandardOutput.ReadLine();
                Assert.True(process.WaitForExit(20000));
                return process.ExitCode;
            }
        }
    }
}

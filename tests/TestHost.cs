using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using PelvoTo.Stubs;
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvoTo.Tests
{
    /// <summary>
    /// What the tests share, started once: the upload stand-in on the settings' default port and
    /// the main window running its message loop on a thread of its own, as Program starts it.
    /// </summary>
    internal static class TestHost
    {
        public static readonly UploadServer Server;
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "pelvoto-tests-" + Guid.NewGuid().ToString("N"));

        static TestHost()
        {
            Directory.CreateDirectory(Folder);
            Server = new UploadServer(8642, "1.0.0.0");
            Server.Start();
            Settings.Default.ReconnectTimeout = 10;
            ManualResetEvent started = new ManualResetEvent(false);
            Thread ui = new Thread(delegate()
            {
                MainForm form = new MainForm();
                form.Shown += delegate { started.Set(); };
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            started.WaitOne(30000);
        }

        public static MainForm Form
        {
            get { return MainForm.Instance; }
        }

        /// <summary>Runs an action on the main window's thread.</summary>
        public static void Ui(Action action)
        {
            Form.Invoke(action);
        }

        public static T Ui<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>Writes a solid image file of the given size and format.</summary>
        public static string CreateImage(string name, int width, int height)
        {
            string path = Path.Combine(Folder, name);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Red);
                }
                bitmap.Save(path, path.EndsWith(".jpg") ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        /// <summary>The descriptor the repository holds for a file, once it is there.</summary>
        public static ImageDescriptor WaitForDescriptor(string path)
        {
            ImageDescriptor found = null;
            WaitFor(() => (found = Array.Find(Repository.Instance.Descriptors, d => d.FilePath == path)) != null);
            return found;
        }

        /// <summary>The first descriptor that was not among the given ones, once it is there.</summary>
        public static ImageDescriptor WaitForNewDescriptor(ImageDescriptor[] before)
        {
            ImageDescriptor found = null;
            WaitFor(() => (found = Array.Find(Repository.Instance.Descriptors, d => Array.IndexOf(before, d) < 0)) != null);
            return found;
        }

        public static UploaderListView ListView
        {
            get { return FindListView(Form); }
        }

        static UploaderListView FindListView(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is UploaderListView)
                {
                    return (UploaderListView)control;
                }
            }
            return null;
        }

        public static T FindOpenForm<T>() where T : Form
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is T)
                {
                    return (T)form;
                }
            }
            return null;
        }

        /// <summary>The open form of the given type, once its window exists.</summary>
        public static T WaitForOpenForm<T>() where T : Form
        {
            T found = null;
            WaitFor(() => (found = FindOpenForm<T>()) != null && found.IsHandleCreated);
            return found;
        }

        /// <summary>Raises a control's event through its protected On... method, on the calling thread.</summary>
        public static void Call(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }

        /// <summary>Raises a control's event through its protected On... method, on the UI thread.</summary>
        public static void Raise(Control control, string method, EventArgs args)
        {
            Ui(() => Call(control, method, args));
        }

        /// <summary>
        /// Answers the next message box with the button of the given text, from another thread,
        /// the way a user would click it.
        /// </summary>
        public static void AnswerNextMessageBox(string answer)
        {
            new Thread(delegate()
            {
                DateTime end = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < end)
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        foreach (Control control in form.Controls)
                        {
                            if (control is Button && control.Text.Replace("&", "") == answer)
                            {
                                form.BeginInvoke(new MethodInvoker(((Button)control).PerformClick));
                                return;
                            }
                        }
                    }
                    Thread.Sleep(20);
                }
            }) { IsBackground = true }.Start();
        }
    }
}

using System;
using System.Windows.Forms;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.UI;

namespace PelvoTo.Uploader
{
    static class Program
    {
        /// <summary>
        /// Starts the tray uploader. "files P1 P2 ..." (what the shell menu sends) uploads those
        /// files; "register" and "unregister" set up or remove the shell menu and end.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "register")
            {
                new RegisterShellMenu().Execute();
                return;
            }
            if (args.Length > 0 && args[0] == "unregister")
            {
                new UnregisterShellMenu().Execute();
                return;
            }

            Application.EnableVisualStyles();
            MainForm mainForm = new MainForm();
            try
            {
                Repository.Instance.Load();
            }
            catch (Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
            new UpdateChecker().Start();

            if (args.Length > 1 && args[0] == "files")
            {
                string[] paths = new string[args.Length - 1];
                Array.Copy(args, 1, paths, 0, paths.Length);
                CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(paths);
            }
            Application.Run(mainForm);
        }
    }
}

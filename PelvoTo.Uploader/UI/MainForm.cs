/*
 * Builds the main window and its tray icon, wiring each header button, the link and the menu items
 * to commands that CommandProvider.Instance looks up by type and runs on click. ShowNotification
 * remembers the commands for the balloon it shows, and clicking that balloon runs them. Once the
 * window handle exists, the form registers the clipboard monitor and the hot keys and passes every
 * window message to both before normal handling. Only a close that is not the user's own really
 * ends the form, and that close unregisters the hot keys.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// The main window: menu, header with the two upload buttons, the upload list and the tray
    /// icon. Closing it hides it to the tray; the Exit command ends the program.
    /// </summary>
    internal class MainForm : Form
    {
        #region Fields

        /// <summary>
        /// Set only at the end of the constructor, so it stays null, or names an earlier form,
        /// while InitializeComponent runs. Each new MainForm replaces it.
        /// </summary>
        public static MainForm Instance;

        /// <summary>
        /// Field initializers run before the constructor body, so this factory is ready when
        /// InitializeComponent asks it for menu items.
        /// </summary>
        internal UIFactory _uiFactory = new UIFactory(CommandProvider.Instance);

        private System.ComponentModel.IContainer components;
        private MenuStrip _mainMenu;
        private Panel _header;
        private PictureBox _uploadImgBtn;
        private PictureBox _screenAreaBtn;
        private LinkLabel _clearUploadsLink;
        private UploaderListView _listView;
        private NotifyIcon _notifyIcon;
        private ContextMenuStrip _trayMenu;
        private ToolTip _toolTip;

        /// <summary>
        /// Commands run when the user clicks the last balloon shown.
        /// </summary>
        internal AbstractCommand[] _notificationCommands = new AbstractCommand[0];

        #endregion

        public MainForm()
        {
            InitializeComponent();
            Instance = this;
        }

        /// <summary>
        /// Order matters here. The header height must be set before the buttons, whose top is
        /// centred on it, and each left edge builds on the widths before it: two 100-pixel buttons
        /// sit at 10 and 120, and the link at 230, 20 pixels above the header's bottom. The menu,
        /// added to Controls last, docks first at the top, the header docks below it, and the list
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._mainMenu = new MenuStrip();
            this._header = new Panel();
            this._uploadImgBtn = new PictureBox();
            this._screenAreaBtn = new PictureBox();
            this._clearUploadsLink = new LinkLabel();
            this._listView = new UploaderListView();
            this._notifyIcon = new NotifyIcon(this.components);
            this._trayMenu = new ContextMenuStrip(this.components);
            this._toolTip = new ToolTip(this.components);
            this.SuspendLayout();
            Image header = Resources.header;
            Icon mainIcon = Resources.MainIcon;

            this._mainMenu.Items.AddRange(_uiFactory.GetMainMenuItems());

            this._header.Dock = DockStyle.Top;
            this._header.Height = header.Height;
            this._header.BackgroundImage = header;
            this._header.Controls.AddRange(new Control[] { this._uploadImgBtn, this._screenAreaBtn, this._clearUploadsLink });

            InitializeImageButton(this._uploadImgBtn, Resources.uploadImgBtn_out, Resources.uploadImgBtn_on, typeof(UploadFromFileCommand), 10);
            InitializeImageButton(this._screenAreaBtn, Resources.screenAreaBtn_out, Resources.screenAreaBtn_on, typeof(UploadCustomRegionCommand), 20 + this._uploadImgBtn.Width);

            this._clearUploadsLink.Text = CommandProvider.Instance[typeof(ClearUploadsCommand)].Text;
            this._clearUploadsLink.AutoSize = true;
            this._clearUploadsLink.BackColor = Color.Transparent;
            this._clearUploadsLink.Location = new Point(30 + this._uploadImgBtn.Width + this._screenAreaBtn.Width, this._header.Height - 20);
            this._clearUploadsLink.LinkClicked += delegate { CommandProvider.Instance.ExecuteCommand(typeof(ClearUploadsCommand)); };

            this._listView.Dock = DockStyle.Fill;

            this._trayMenu.Items.AddRange(_uiFactory.GetTrayMenuItem());
            this._notifyIcon.Icon = mainIcon;
            this._notifyIcon.Text = Resources.ProductName;
            this._notifyIcon.ContextMenuStrip = this._trayMenu;
            this._notifyIcon.Visible = true;
            this._notifyIcon.DoubleClick += delegate { RestoreWindow(); };
            this._notifyIcon.BalloonTipClicked += new EventHandler(_notifyIcon_BalloonTipClicked);

            this.Text = Resources.ProductName;
            this.Icon = mainIcon;
            this.ClientSize = new Size(header.Width, 480);
            this.MainMenuStrip = this._mainMenu;
            this.Controls.Add(this._listView);
            this.Controls.Add(this._header);
            this.Controls.Add(this._mainMenu);
            this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region public methods

        /// <summary>
        /// Shows the window, un-minimizes it and brings it to the front.
        /// </summary>
        public void RestoreWindow()
        {
            // Called from another thread, it re-runs itself on the UI thread through Invoke and
            // returns, so the body runs only on the thread that owns the window.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(RestoreWindow));
                return;
            }
            this.Show();
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            this.Activate();
        }

        /// <summary>
        /// Shows a balloon on the tray icon; a click on it executes the commands.
        /// </summary>
        public void ShowNotification(string message, ToolTipIcon icon, AbstractCommand[] commands)
        {
            // Each call replaces the stored commands, so a balloon click runs those of the latest
            // call. An empty array makes the click do nothing.
            _notificationCommands = commands;
            _notifyIcon.ShowBalloonTip(10000, Resources.ProductName, message, icon);
        }

        #endregion

        #region protected methods

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            try
            {
                // If this first registration throws, the hot keys are not registered either; the
                // error goes to ErrorManager and handle creation still completes.
                ClipboardImageMonitor.Register(this);
                HotKeys.Register(this);
            }
            catch (Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Message is a struct passed by value, so both filters see every message but only as a
            // copy.
            ClipboardImageMonitor.FilterMessage(m);
            HotKeys.FilterMessage(m);
            base.WndProc(ref m);
        }

        #endregion

        #region private methods

        private void InitializeImageButton(PictureBox button, Image outImage, Image onImage, Type commandType, int left)
        {
            button.Image = outImage;
            button.Size = outImage.Size;
            button.Location = new Point(left, (this._header.Height - outImage.Height) / 2);
            button.Cursor = Cursors.Hand;
            // The "&" access-key markers are removed, so "&Upload" shows as "Upload".
            this._toolTip.SetToolTip(button, CommandProvider.Instance[commandType].Text.Replace("&", ""));
            button.MouseEnter += delegate { button.Image = onImage; };
            button.MouseLeave += delegate { button.Image = outImage; };
            button.Click += delegate { CommandProvider.Instance.ExecuteCommand(commandType); };
        }

        private void _notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            // Commands run in array order; one that throws stops the rest.
            foreach (AbstractCommand command in _notificationCommands)
            {
                command.Execute();
            }
        }

        /// <summary>
        /// The close box only hides the window to the tray; any other closing (Exit) ends the run
        /// here, as Mono's Application.Exit raises FormClosing but never FormClosed.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
                return;
            }
            _notifyIcon.Visible = false;
            try
            {
                HotKeys.Unregister();
            }
            catch (Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        #endregion
    }
}

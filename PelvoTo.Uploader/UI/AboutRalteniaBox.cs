/*
 * A fixed-size dialog with the main icon, product name and assembly version; its single OK button
 * is both accept and cancel button, so Enter and Esc both close it.
 */
using System.Drawing;
using System.Windows.Forms;

using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// The product's icon, name and version.
    /// </summary>
    internal class AboutRalteniaBox : Form
    {
        private PictureBox _iconBox;
        private Label _productLabel;
        private Label _versionLabel;
        private Button _okButton;

        public AboutRalteniaBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._iconBox = new PictureBox();
            this._productLabel = new Label();
            this._versionLabel = new Label();
            this._okButton = new Button();
            this.SuspendLayout();

            this._iconBox.Image = Resources.MainIcon.ToBitmap();
            this._iconBox.Location = new Point(12, 12);
            this._iconBox.Size = new Size(32, 32);
            this._productLabel.Text = Resources.ProductName;
            this._productLabel.Location = new Point(60, 12);
            this._productLabel.AutoSize = true;
            this._versionLabel.Text = string.Format("Version {0}", SettingsHelper.AssemblyVersion);
            this._versionLabel.Location = new Point(60, 36);
            this._versionLabel.AutoSize = true;
            this._okButton.Text = "OK";
            this._okButton.Location = new Point(185, 70);
            this._okButton.DialogResult = DialogResult.OK;

            this.Controls.AddRange(new Control[] { this._iconBox, this._productLabel, this._versionLabel, this._okButton });
            this.AcceptButton = this._okButton;
            this.CancelButton = this._okButton;
            this.ClientSize = new Size(272, 105);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About " + Resources.ProductName;
            this.ResumeLayout(false);
        }
    }
}

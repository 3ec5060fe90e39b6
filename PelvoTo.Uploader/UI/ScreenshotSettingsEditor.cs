/*
 * Dialog that selects the saved screenshot format in a fixed three-entry list; OK writes the
 * chosen entry back to Settings.Default and saves it, and Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// Edits the image format of screenshots; OK saves it, Cancel leaves it.
    /// </summary>
    internal class ScreenshotSettingsEditor : Form
    {
        private Label _formatLabel;
        private ComboBox _formatComboBox;
        private Button _okButton;
        private Button _cancelButton;

        public ScreenshotSettingsEditor()
        {
            InitializeComponent();
            // A stored value that is not one of the three items leaves the list with no selection.
            _formatComboBox.SelectedItem = Settings.Default.ScreenshotFormat;
        }

        private void InitializeComponent()
        {
            this._formatLabel = new Label();
            this._formatComboBox = new ComboBox();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();

            this._formatLabel.Text = "Screenshot format:";
            this._formatLabel.Location = new Point(12, 15);
            this._formatLabel.AutoSize = true;
            this._formatComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._formatComboBox.Items.AddRange(new object[] { "Png", "Jpeg", "Gif" });
            this._formatComboBox.Location = new Point(130, 12);
            this._okButton.Text = "OK";
            this._okButton.Location = new Point(70, 50);
            this._okButton.Click += new EventHandler(_okButton_Click);
            this._cancelButton.Text = "Cancel";
            this._cancelButton.Location = new Point(160, 50);
            this._cancelButton.DialogResult = DialogResult.Cancel;

            this.Controls.AddRange(new Control[] { this._formatLabel, this._formatComboBox, this._okButton, this._cancelButton });
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(270, 90);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Screenshot Settings";
            this.ResumeLayout(false);
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // With no selection the cast gives null, which is what gets saved.
            Settings.Default.ScreenshotFormat = (string)_formatComboBox.SelectedItem;
            Settings.Default.Save();
            this.DialogResult = DialogResult.OK;
        }
    }
}

/*
 * Edits Settings.Default live in a property grid, so changes apply at once; OK persists them and
 * Cancel reloads the stored values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// Every setting in a property grid; OK saves them, Cancel reloads the saved values.
    /// </summary>
    internal class AbvansedSettingsEditorForm : Form
    {
        private PropertyGrid _propertyGrid;
        private Button _okButton;
        private Button _cancelButton;

        public AbvansedSettingsEditorForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._propertyGrid = new PropertyGrid();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this.SuspendLayout();

            this._propertyGrid.SelectedObject = Settings.Default;
            this._propertyGrid.Location = new Point(12, 12);
            this._propertyGrid.Size = new Size(400, 300);
            this._propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._okButton.Text = "OK";
            this._okButton.Location = new Point(256, 322);
            this._okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._okButton.Click += new EventHandler(_okButton_Click);
            this._cancelButton.Text = "Cancel";
            this._cancelButton.Location = new Point(337, 322);
            this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._cancelButton.Click += new EventHandler(_cancelButton_Click);

            this.Controls.AddRange(new Control[] { this._propertyGrid, this._okButton, this._cancelButton });
            this.AcceptButton = this._okButton;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new Size(424, 357);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Advanced Settings";
            this.ResumeLayout(false);
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Save raises SettingsSaving, whose handler reassigns every value first.
            Settings.Default.Save();
            this.DialogResult = DialogResult.OK;
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            // Edits are already in Settings.Default, so Reload is what undoes them.
            Settings.Default.Reload();
            this.DialogResult = DialogResult.Cancel;
        }
    }
}

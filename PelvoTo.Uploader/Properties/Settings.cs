using System.ComponentModel;
using System.Configuration;

namespace PelvoTo.Uploader.Properties
{
    /// <summary>
    /// Mono writes a setting to user.config with its value only once the value was assigned, and
    /// an empty one otherwise; so every value is assigned again before a save. The defaults live
    /// in the attributes of Settings.Designer.cs.
    /// </summary>
    internal sealed partial class Settings
    {
        public Settings()
        {
            this.SettingsSaving += new SettingsSavingEventHandler(Settings_SettingsSaving);
        }

        private void Settings_SettingsSaving(object sender, CancelEventArgs e)
        {
            foreach (SettingsProperty property in this.Properties)
            {
                this[property.Name] = this[property.Name];
            }
        }
    }
}

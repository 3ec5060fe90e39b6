using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.Helpers
{
    /// <summary>
    /// How often and how patiently an upload is tried, from the settings.
    /// </summary>
    internal class ReconnectPolicy
    {
        public static readonly ReconnectPolicy Instance = new ReconnectPolicy();

        public int ReconnectAttemptsCount
        {
            get { return Settings.Default.ReconnectAttemptsCount; }
        }

        /// <summary>
        /// Pause between two tries, in milliseconds.
        /// </summary>
        public int ReconnectTimeout
        {
            get { return Settings.Default.ReconnectTimeout; }
        }
    }
}

using System;

namespace PelvoTo.Uploader
{
    /// <summary>
    /// Argument checks shared by the commands and the UI.
    /// </summary>
    internal static class Guard
    {
        /// <summary>
        /// Throws ArgumentNullException with the given name when the value is null.
        /// </summary>
        public static void CheckNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}

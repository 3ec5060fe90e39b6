using System;

namespace PelvoTo.Uploader
{
    /// <summary>
    /// Error raised by the uploader; NotifyUser decides whether the error handler shows a message
    /// box.
    /// </summary>
    public class UploaderException : Exception
    {
        /// <summary>
        /// Indicates whether this exception must be shown to user in messagebox.
        /// Default value = true.
        /// </summary>
        public bool NotifyUser = true;
        
        #region Constructor

        public UploaderException(string message)
            : base(message) { }

        public UploaderException(string message, Exception exception)
            : base(message, exception) { }

        public UploaderException(string message, Exception exception, bool notifyUser)
            : base(message, exception)
        {
            NotifyUser = notifyUser;
        }
        #endregion
    }
}

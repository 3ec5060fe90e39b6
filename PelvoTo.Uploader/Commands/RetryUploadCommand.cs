/*
 * Re-uploads an existing descriptor without adding it to the repository again. UploadImage first
 * sets its state back to Uploading.
 */
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Helpers;

namespace PelvoTo.Uploader.Commands
{
    class RetryUploadCommand : UploadImageCommand
    {
        private ImageDescriptor _descriptor;

        /// <summary>
        /// Protected, so CommandProvider's indexer cannot create this command; it has to be built
        /// with a descriptor.
        /// </summary>
        protected RetryUploadCommand()
        {
            _text = "&Retry upload";
        }

        #region constructors

        public RetryUploadCommand(ImageDescriptor descriptor)
            : this()
        {
            Guard.CheckNotNull(descriptor, "descriptor");
            _descriptor = descriptor;
        }

        #endregion        

        protected override void OnExecute()
        {
            UploadImage(_descriptor);
        }
    }
}

/*
 * Shared upload steps for the upload commands. They build a descriptor, add it to the repository,
 * mark it Uploading and hand UploadInternal, which calls Uploader.Upload, to ExecuteAsyncSafty.
 */
using System;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Helpers;
using System.Drawing;
using System.Threading;

namespace PelvoTo.Uploader.Commands
{
    abstract class UploadImageCommand : AbstractCommand
    {
        protected void UploadImage(Image img, string path, bool useDefaultImageFormat)
        {
            ImageDescriptor descriptor = DescriptorFactory.CreateDescriptor(img, path);
            // When the flag is set, the configured screenshot format replaces the detected one.
            descriptor.OriginalImageFormat = useDefaultImageFormat ? 
                SettingsHelper.ScreenshotImageFormat : descriptor.OriginalImageFormat;
            Repository.Instance.AddDescriptor(descriptor);
            UploadImage(descriptor);
        }

        protected void UploadImage(ImageDescriptor descriptor)
        {
            // Set before the handoff, so StateChanged subscribers see Uploading before
            // Uploader.Upload runs.
            descriptor.State = DescriptorState.Uploading;
            ExecuteAsyncSafty(new ParameterizedThreadStart(UploadInternal), descriptor);
        }

        private void UploadInternal(Object obj)
        {
            ImageDescriptor descriptor = (ImageDescriptor)obj;
            Uploader.Upload(descriptor);
        }
    }
}

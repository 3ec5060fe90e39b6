/*
 * Declares internal callback signatures taking nothing, an image descriptor, an exception, or a
 * command whose state changed.
 */
using System;
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Commands;

namespace PelvoTo.Uploader
{
    internal delegate void VoidDelegate();
    internal delegate void ImageDescriptorDelegate(ImageDescriptor descriptor);
    internal delegate void ExceptionDelegate(Exception exception);
    internal delegate void CommandStateChangedDelegate(AbstractCommand command);
}

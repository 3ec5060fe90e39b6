/*
 * Runs uploads end to end against the local test server: from a file, with a refused code and a
 * retry, to an unreachable address, from the clipboard, from a dragged screen region and by drag
 * and drop. Each test starts an upload and waits for the repository to hold a descriptor, found by
 * its file or as one not seen before. It then polls that descriptor's State until it leaves
 * Uploading or reaches the expected state. Settings.Default is shared, so each changed setting is
 * put back to the value the other tests rely on.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using PelvoTo.Uploader;
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.UI;
using PelvoTo.Uploader.Properties;
using Xunit;

namespace PelvoTo.Tests
{
    public class UploadTests
    {
        [Fact]
        public void UploadFromFileEndsUploadedWithTheServersCopiesAndSendsTheAuthCodeAfter()
        {
            // An empty code makes the uploader fetch one; the issued counter must rise by exactly
            // one over both uploads, so the second upload reuses the code the first one got.
            Settings.Default.AuthCode = "";
            int codesBefore = TestHost.Server.AuthCodesIssued;
            string large = TestHost.CreateImage("large.png", 1200, 900);
            string small = TestHost.CreateImage("small.jpg", 300, 200);
            DescriptorState addedState = DescriptorState.Error;
            // Records the large file's state when DescriptorAdded fires; starting at Error makes
            // the later assert fail if the event never fires for it.
            ImageDescriptorDelegate added = d => { if (d.FilePath == large) addedState = d.State; };
            Repository.Instance.DescriptorAdded += added;

            CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(new string[] { large });
            ImageDescriptor descriptor = TestHost.WaitForDescriptor(large);
            TestHost.WaitFor(() => descriptor.State != DescriptorState.Uploading);
            Repository.Instance.DescriptorAdded -= added;
            // The second upload starts only after the first has finished, so the code is already
            // saved when it runs.
            CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(new string[] { small });
            ImageDescriptor second = TestHost.WaitForDescriptor(small);
            TestHost.WaitFor(() => second.State != DescriptorState.Uploading);

            Assert.Equal(DescriptorState.Uploading, addedState);
            Assert.Equal(DescriptorState.Uploaded, descriptor.State);
            Assert.Equal(1200, descriptor.ServerDescriptor.Width);
            ImageCopy[] copies = descriptor.ServerDescriptor.ImageCopies;
            // The server answers with an Original copy and a recommended Resized copy, each
            // carrying four links.
            Assert.Equal(new[] { CopyTypes.Original, CopyTypes.Resized }, Array.ConvertAll(copies, c => c.Type));
            Assert.True(copies[1].IsRecomended);
            Assert.Equal(4, copies[0].Links.Length);
            Assert.Equal(DescriptorState.Uploaded, second.State);
            Assert.False(string.IsNullOrEmpty(Settings.Default.AuthCode));
            Assert.Equal(codesBefore + 1, TestHost.Server.AuthCodesIssued);
        }
    
        [Fact]
        public void FailedUploadEndsInErrorAfterTheRetriesAndRetryUploadsTheSameDescriptor()
        {
            string path = TestHost.CreateImage("refused.png", 50, 40);
            // The server refuses this code on every try; with a 300 pause, three tries hold two
            // pauses, so at least 2 × 300 = 600 ms pass, as asserted below.
            Settings.Default.AuthCode = "unknown-code";
            Settings.Default.ReconnectTimeout = 300;
            DateTime start = DateTime.Now;
            CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(new string[] { path });
            ImageDescriptor descriptor = TestHost.WaitForDescriptor(path);
            TestHost.WaitFor(() => descriptor.State == DescriptorState.Error);
            Settings.Default.ReconnectTimeout = 10;

            Assert.Equal("Unknown authorization code.", descriptor.ExceptionMessage);
            // Three tries with a pause between each two.
            Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(600));

            // With the code cleared the retry succeeds, and the unchanged count shows it reuses
            // the descriptor instead of adding one.
            Settings.Default.AuthCode = "";
            int count = Repository.Instance.Descriptors.Length;
            new RetryUploadCommand(descriptor).Execute();
            TestHost.WaitFor(() => descriptor.State == DescriptorState.Uploaded);
            Assert.Equal(count, Repository.Instance.Descriptors.Length);
        }

        [Fact]
        public void UnreachableServerEndsInErrorAndARemovedDescriptorIsNotSent()
        {
            string path = TestHost.CreateImage("unreachable.png", 50, 40);
            // Nothing is expected to listen on port 1, so the upload ends in Error with a message;
            // the finally restores the test server's address.
            Settings.Default.UploadUrl = "http://localhost:1/upload";
            try
            {
                CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(new string[] { path });
                ImageDescriptor descriptor = TestHost.WaitForDescriptor(path);
                TestHost.WaitFor(() => descriptor.State == DescriptorState.Error);
                Assert.False(string.IsNullOrEmpty(descriptor.ExceptionMessage));
            }
            finally
            {
                Settings.Default.UploadUrl = "http://localhost:8642/upload";
            }

            Settings.Default.AuthCode = "";
            int codes = TestHost.Server.AuthCodesIssued;
            // This descriptor is never added to the repository; Upload returns with it still
            // Uploading and no auth code issued, so nothing was sent.
            ImageDescriptor removed = DescriptorFactory.CreateDescriptor(new Bitmap(10, 10), path);
            PelvoTo.Uploader.Uploader.Upload(removed);
            Assert.Equal(DescriptorState.Uploading, removed.State);
            Assert.Equal(codes, TestHost.Server.AuthCodesIssued);
        }

        /// <summary>
        /// Mono's X11 clipboard gives no image back, so the image the command would read from it
        /// is handed to the step that follows the read.
        /// </summary>
        class ClipboardCommand : UploadFromClipboardCommand
        {
            /// <summary>
            /// Exposes the protected step that follows the clipboard read, so a bitmap can be
            /// handed in directly.
            /// </summary>
            public void Upload(Image image)
            {
                SaveAndUpload(image);
            }
        }

        [Fact]
        public void ClipboardImageIsSavedInTheScreenshotFormatAndUploaded()
        {
            // The saved file must land under the user data Screenshots folder with a .jpeg
            // extension and JPEG content; Png is restored afterwards.
            Settings.Default.ScreenshotFormat = "Jpeg";
            // A snapshot of the current descriptors, so the new descriptor can be told apart by
            // reference.
            ImageDescriptor[] before = Repository.Instance.Descriptors;
            new ClipboardCommand().Upload(new Bitmap(64, 48));
            ImageDescriptor descriptor = TestHost.WaitForNewDescriptor(before);
            TestHost.WaitFor(() => descriptor.State != DescriptorState.Uploading);
            Settings.Default.ScreenshotFormat = "Png";

            Assert.Equal(DescriptorState.Uploaded, descriptor.State);
            Assert.StartsWith(Path.Combine(FileSystemHelper.UserDataFolder, "Screenshots"), descriptor.FilePath);
            Assert.EndsWith(".jpeg", descriptor.FilePath);
            using (Image saved = Image.FromFile(descriptor.FilePath))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, saved.RawFormat.Guid);
            }
        }

        [Fact]
        public void CustomAreaDraggedOnTheScreenIsSavedAndUploaded()
        {
            ImageDescriptor[] before = Repository.Instance.Descriptors;
            // Runs on the window's thread because the command opens the selector form.
            TestHost.Ui(() => CommandProvider.Instance.GetCommand<UploadCustomRegionCommand>().Execute());
            SelectPrintScreenAreaMainForm selector = TestHost.WaitForOpenForm<SelectPrintScreenAreaMainForm>();
            selector.Invoke(new MethodInvoker(delegate
            {
                // A press at (10, 20) and a move to (110, 80) mark a 100 × 60 region, the size the
                // saved file must have.
                TestHost.Call(selector, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 20, 0));
                TestHost.Call(selector, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 110, 80, 0));
                ((Button)selector.AcceptButton).PerformClick();
            }));
            ImageDescriptor descriptor = TestHost.WaitForNewDescriptor(before);
            TestHost.WaitFor(() => descriptor.State != DescriptorState.Uploading);

            Assert.Equal(DescriptorState.Uploaded, descriptor.State);
            using (Image saved = Image.FromFile(descriptor.FilePath))
            {
                Assert.Equal(new Size(100, 60), saved.Size);
            }
        }

        [Fact]
        public void DragAndDropAcceptsImageFilesOnlyAndUploadsThem()
        {
            string image = TestHost.CreateImage("dropped.png", 30, 30);
            string text = Path.Combine(TestHost.Folder, "notes.txt");
            File.WriteAllText(text, "no image");

            // An upper-case .JPG path under /x is accepted alongside the image, a single text file
            // makes the whole set refused, and "/x/png" has no extension and is refused.
            Assert.Equal(DragDropEffects.Copy, DragEnter(new string[] { image, "/x/photo.JPG" }));
            Assert.Equal(DragDropEffects.None, DragEnter(new string[] { image, text }));
            Assert.Equal(DragDropEffects.None, DragEnter(new string[] { "/x/png" }));

            // Dropping the image file onto the list uploads it.
            TestHost.Raise(TestHost.ListView, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { image }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            ImageDescriptor descriptor = TestHost.WaitForDescriptor(image);
            TestHost.WaitFor(() => descriptor.State == DescriptorState.Uploaded);
        }

        /// <summary>
        /// Starts the effect at None and returns whatever the list view's drag-enter handling set
        /// it to.
        /// </summary>
        static DragDropEffects DragEnter(string[] paths)
        {
            DragEventArgs args = new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            TestHost.Raise(TestHost.ListView, "OnDragEnter", args);
            return args.Effect;
        }
    }
}

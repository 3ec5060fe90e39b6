/*
 * Tests the upload list: the context menu built for a descriptor, removal and clearing behind a
 * confirmation box, the date group a row falls in, and reloading the saved list. Copy and Uploaded
 * build an uploaded descriptor with two server copies without any upload, and Item finds that
 * descriptor's row. Menu and list calls go through TestHost.Ui to the window's thread.
 * Repository.Instance and Settings.Default are shared by every test, so a test puts back the
 * setting or descriptor it changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Properties;
using PelvoTo.Uploader.UI;
using Xunit;

namespace PelvoTo.Tests
{
    public class ListTests
    {
        static ImageCopy Copy(CopyTypes type, bool recommended, int width, int height)
        {
            ImageCopy copy = new ImageCopy { Type = type, IsRecomended = recommended, Width = width, Height = height };
            // One link per LinkTypes value, each valued "<type> <width>x<height>", so the
            // BoardLink of an 800x600 copy reads "BoardLink 800x600", the text the menu and reload
            // tests expect.
            copy.Links = Array.ConvertAll((LinkTypes[])Enum.GetValues(typeof(LinkTypes)),
                t => new ImageLink { Type = t, Value = string.Format("{0} {1}x{2}", t, width, height) });
            return copy;
        }

        static ImageDescriptor Uploaded(string name, DateTime created)
        {
            ImageDescriptor descriptor = DescriptorFactory.CreateDescriptor(new Bitmap(40, 30), TestHost.CreateImage(name, 40, 30));
            descriptor.CreationTime = created;
            // The server size 1200x900 differs from the 40x30 local bitmap; the two copies give
            // the menu a plain Original entry and a bold recommended 800x600 entry.
            descriptor.ServerDescriptor = new ServerImageDescriptor
            {
                ID = 7, Width = 1200, Height = 900,
                ImageCopies = new ImageCopy[] { Copy(CopyTypes.Original, false, 1200, 900), Copy(CopyTypes.Resized, true, 800, 600) }
            };
            descriptor.State = DescriptorState.Uploaded;
            return descriptor;
        }

        /// <summary>
        /// Compares each row's Tag with the descriptor by reference and returns null while the list
        /// has no row for it yet, which is what the WaitFor loops poll for; it reads list items, so
        /// callers run it on the window's thread.
        /// </summary>
        static ListViewItem Item(ImageDescriptor descriptor)
        {
            foreach (ListViewItem item in TestHost.ListView.Items)
            {
                if (item.Tag == descriptor)
                {
                    return item;
                }
            }
            return null;
        }

        [Fact]
        public void CopyLinkMenuListsACopyGroupEachWithTheDefaultLinkFirstAndCopiesIt()
        {
            // Making BoardLink the default puts it first and bold in each copy's link list; it is
            // reset as soon as the menu is built because the settings are shared.
            Settings.Default.DefaultLink = (int)LinkTypes.BoardLink;
            ImageDescriptor descriptor = Uploaded("links.png", DateTime.Now);
            ToolStripItem[] items = TestHost.Ui(() => TestHost.Form._uiFactory.GetListViewMenuItemsForDescriptor(descriptor));
            Settings.Default.DefaultLink = 0;

            // Expected layout: one entry per copy in server order, the recommended one bold and
            // labelled, then a separator and Remove.
            Assert.Equal("Original 1200x900", items[0].Text);
            Assert.False(items[0].Font.Bold);
            Assert.Equal("800x600 (recommended)", items[1].Text);
            Assert.True(items[1].Font.Bold);
            Assert.IsType<ToolStripSeparator>(items[2]);
            Assert.Equal("&Remove", items[3].Text);
            ToolStripItemCollection links = ((ToolStripMenuItem)items[1]).DropDownItems;
            Assert.Equal(4, links.Count);
            Assert.Equal("Copy link for boards and forums (BB Code)", links[0].Text);
            Assert.True(links[0].Font.Bold);
            Assert.Equal("Copy image hotlink", links[1].Text);

            // The click and the clipboard read both run on the window's STA thread, which
            // clipboard calls need; the text is the BoardLink value of the 800x600 copy.
            string copied = TestHost.Ui(() => { links[0].PerformClick(); return Clipboard.GetText(); });
            Assert.Equal("BoardLink 800x600", copied);
        }

        [Fact]
        public void MenuFollowsTheDescriptorState()
        {
            // A freshly created descriptor that was never uploaded gets an empty menu; in Error
            // state it offers Retry and Remove, in that order.
            ImageDescriptor descriptor = DescriptorFactory.CreateDescriptor(new Bitmap(10, 10), "failed.png");
            Assert.Empty(TestHost.Ui(() => TestHost.Form._uiFactory.GetListViewMenuItemsForDescriptor(descriptor)));

            descriptor.State = DescriptorState.Error;
            ToolStripItem[] items = TestHost.Ui(() => TestHost.Form._uiFactory.GetListViewMenuItemsForDescriptor(descriptor));
            Assert.Equal(new[] { "&Retry upload", "&Remove" }, Array.ConvertAll(items, i => i.Text));
        }

        [Fact]
        public void RemoveAndClearTakeEffectOnlyAfterYes()
        {
            ImageDescriptor first = Uploaded("first.png", DateTime.Now.AddMinutes(-2));
            ImageDescriptor second = Uploaded("second.png", DateTime.Now.AddMinutes(-1));
            ImageDescriptor third = Uploaded("third.png", DateTime.Now);
            foreach (ImageDescriptor descriptor in new[] { first, second, third })
            {
                Repository.Instance.AddDescriptor(descriptor);
            }
            // Rows appear some time after AddDescriptor, so the test waits for the last one before
            // checking that the newest row sits above the oldest.
            TestHost.WaitFor(() => TestHost.Ui(() => Item(third) != null));
            Assert.True(TestHost.Ui(() => TestHost.ListView.Items.IndexOf(Item(third)) < TestHost.ListView.Items.IndexOf(Item(first))));

            // The answering thread starts before Execute, which blocks in a modal box until a
            // button is clicked; with No the descriptor stays.
            TestHost.AnswerNextMessageBox("No");
            TestHost.Ui(() => new RemoveImageCommand(first).Execute());
            Assert.True(Repository.Instance.Contains(first));

            TestHost.AnswerNextMessageBox("Yes");
            TestHost.Ui(() => new RemoveImageCommand(first).Execute());
            // With Yes the repository drops the descriptor first and the row goes later, hence two
            // separate waits.
            TestHost.WaitFor(() => !Repository.Instance.Contains(first));
            TestHost.WaitFor(() => TestHost.Ui(() => Item(first) == null));

            TestHost.AnswerNextMessageBox("Yes");
            TestHost.Ui(() =>
            {
                // Clearing first leaves only these two rows selected; the Delete key-up then
                // removes both after a single Yes.
                TestHost.ListView.SelectedItems.Clear();
                Item(second).Selected = true;
                Item(third).Selected = true;
            });
            TestHost.Raise(TestHost.ListView, "OnKeyUp", new KeyEventArgs(Keys.Delete));
            TestHost.WaitFor(() => !Repository.Instance.Contains(second) && !Repository.Instance.Contains(third));

            // After Yes, ClearUploadsCommand has emptied both the repository and the list by the
            // time it returns, so both are checked without waiting.
            Repository.Instance.AddDescriptor(Uploaded("fourth.png", DateTime.Now));
            TestHost.AnswerNextMessageBox("Yes");
            TestHost.Ui(() => CommandProvider.Instance.ExecuteCommand(typeof(ClearUploadsCommand)));
            Assert.Empty(Repository.Instance.Descriptors);
            Assert.Equal(0, TestHost.Ui(() => TestHost.ListView.Items.Count));
        }

        [Fact]
        public void SavedListLoadsBackWithEarlierUploadsUnderEarlier()
        {
            // A creation time one day back places the row under the Earlier group.
            ImageDescriptor old = Uploaded("yesterday.png", DateTime.Now.AddDays(-1));
            Repository.Instance.AddDescriptor(old);
            Assert.Equal("Earlier", TestHost.Ui(() => Item(old).Group.Header));

            // A second Repository reading from disk shows the list was saved after the add; the
            // loaded copy keeps its state, time, links, a 155x115 large thumbnail and the 40x30
            // image.
            Repository loaded = new Repository();
            loaded.Load();
            ImageDescriptor copy = Array.Find(loaded.Descriptors, d => d.FilePath == old.FilePath);
            Assert.Equal(DescriptorState.Uploaded, copy.State);
            Assert.Equal(old.CreationTime, copy.CreationTime);
            Assert.Equal("BoardLink 800x600", copy.ServerDescriptor.ImageCopies[1].GetLinkByType(LinkTypes.BoardLink).Value);
            Assert.Equal(new Size(155, 115), copy.LargeThumbnailImage.Image.Size);
            Assert.Equal(new Size(40, 30), copy.Image.Size);
            Repository.Instance.RemoveDescriptor(old);
        }
    }
}

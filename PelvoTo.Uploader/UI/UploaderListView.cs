/*
 * Shows the repository's image descriptors as thumbnails, putting each one in a Today or Earlier
 * group and marking it by upload state. Repository add and remove events create and delete items,
 * hopping onto the control's thread first when needed. Each item carries its descriptor in Tag,
 * and FindItemByTag maps a descriptor back to its item. Each descriptor's StateChanged event then
 * redraws that item's image: a progress frame while uploading, or a corner flag once it has
 * uploaded or failed. A timer cycles the progress frames. Dropped files, the Delete key and the
 * selection-driven context menu all hand the chosen descriptors to commands.
 */
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Helpers;
using PelvoTo.Uploader.Commands;
using System.Collections.Generic;
using PelvoTo.Uploader.Properties;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System;

namespace PelvoTo.Uploader.UI
{
    internal class UploaderListView : ListView
    {
        /// <summary>
        /// The timer cycles through these four progress frames, and every uploading item shows the
        /// same frame in a given tick.
        /// </summary>
        private readonly Image[] _progressArray = new Image[] 
        { 
            Resources.uploading_1, 
            Resources.uploading_2, 
            Resources.uploading_3, 
            Resources.uploading_4 
        };

        private System.Windows.Forms.ToolTip _toolTipListView;
        private IContainer components;
        private ContextMenuStrip _contextMenuStripListView;
        private ImageList _imageListLarge;
        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Index of the next progress frame, kept in the range 0 to 3 by the wrap in _timer_Tick.
        /// </summary>
        private int _index;

        /// <summary>
        /// Group is chosen once, in AddNewItemInternal, from the descriptor's CreationTime; items
        /// are not regrouped later.
        /// </summary>
        private ListViewGroup _today;
        private ListViewGroup _older;

        public UploaderListView()
        {
            InitializeComponent();
            Repository.Instance.DescriptorAdded += new ImageDescriptorDelegate(Instance_DescriptorAdded);
            Repository.Instance.DescriptorRemoved += new ImageDescriptorDelegate(Instance_DescriptorRemoved);

            _timer = new System.Windows.Forms.Timer();
            // At 600 ms a full cycle through the four frames takes 2.4 seconds.
            _timer.Interval = 600;
            _timer.Tick += new System.EventHandler(_timer_Tick);
            _timer.Start();

            // Five extra pixels on each axis over the configured thumbnail size, e.g. 150x110
            // becomes 155x115.
            _imageListLarge.ImageSize = new System.Drawing.Size(Settings.Default.LadgeThumbnailSize.Width + 5, Settings.Default.LadgeThumbnailSize.Height + 5);

            _today = new ListViewGroup("Today");
            _older = new ListViewGroup("Earlier");
            this.Groups.AddRange(new ListViewGroup[] { _today, _older });

            // double buffered drawing
            this.SetStyle(ControlStyles.CacheText | ControlStyles.DoubleBuffer, true);
            this.ListViewItemSorter = new ImageDescriptorSorterByTime();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._toolTipListView = new System.Windows.Forms.ToolTip(this.components);
            this._contextMenuStripListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();

            this._toolTipListView.IsBalloon = true;
            this._contextMenuStripListView.Name = "_contextMenuStripListView";
            this._contextMenuStripListView.Size = new System.Drawing.Size(61, 4);
            this._imageListLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this._imageListLarge.ImageSize = new System.Drawing.Size(155, 115);
            this._imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.AllowDrop = true;
            this.ContextMenuStrip = this._contextMenuStripListView;
            this.LargeImageList = this._imageListLarge;
            this.ShowItemToolTips = true;
            this.SmallImageList = this._imageListLarge;
            this.Sorting = System.Windows.Forms.SortOrder.Descending;
            this.SelectedIndexChanged += new System.EventHandler(this.UploaderListView_SelectedIndexChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.UploaderListView_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.UploaderListView_DragEnter);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.UploaderListView_KeyUp);
            this.ResumeLayout(false);
        }
        
        private void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Non-uploading items are skipped, so ticks with no uploads only advance the frame
                // index.
                Image progressImg = _progressArray[_index];
                foreach (System.Windows.Forms.ListViewItem item in this.Items)
                {
                    ImageDescriptor descriptor = item.Tag as ImageDescriptor;
                    if (descriptor != null && descriptor.State == DescriptorState.Uploading)
                    {
                        // Replacing the image list entry redraws from the clean thumbnail each
                        // time, so frames never pile up on one another.
                        // The image list keeps a copy, so the drawn frame is disposed at once.
                        using (Image frame = DrowStateImage(descriptor.LargeThumbnailImage.Image, progressImg, true))
                        {
                            this.LargeImageList.Images[item.ImageIndex] = frame;
                        }
                        this.Invalidate(item.Bounds);
                        // Update repaints the invalidated bounds at once rather than waiting for
                        // the next paint message.
                        this.Update();
                    }
                }

                _index++;
                // After showing frame 3, _index becomes 4, which equals the array length, so it
                // resets to 0.
                _index = _index == _progressArray.Length ? 0 : _index;
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// Reference comparison against Tag; each caller relies on the item having been added
        /// earlier by AddNewItemInternal.
        /// </summary>
        private System.Windows.Forms.ListViewItem FindItemByTag(ImageDescriptor descriptor)
        {
            foreach (System.Windows.Forms.ListViewItem item in this.Items)
            {
                if (item.Tag == descriptor)
                {
                    return item;
                }
            }

            // Reaching here means no item holds this descriptor; each caller catches the exception
            // and passes it to ErrorManager.
            throw new System.ApplicationException();
        }

        private void Instance_DescriptorRemoved(ImageDescriptor descriptor)
        {
            RemoveItem(descriptor);
        }

        private void Instance_DescriptorAdded(ImageDescriptor descriptor)
        {
            AddNewItem(descriptor);
        }

        private void RemoveItem(ImageDescriptor descriptor)
        {
            // When called off the control's thread, Invoke runs the removal on the UI thread and
            // blocks until it finishes.
            if (this.InvokeRequired)
            {
                this.Invoke(new ImageDescriptorDelegate(RemoveItemInternal), new object[] { descriptor });
            }
            else
            {
                RemoveItemInternal(descriptor);
            }
        }

        private void RemoveItemInternal(ImageDescriptor descriptor)
        {
            try
            {
                System.Windows.Forms.ListViewItem item = FindItemByTag(descriptor);
                this.Items.Remove(item);

                // Unsubscribing stops later state changes from reaching UpdateItemView, whose
                // FindItemByTag would no longer find the item.
                descriptor.StateChanged -= this.UpdateItemView;
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        private void AddNewItem(ImageDescriptor descriptor)
        {
            Guard.CheckNotNull(descriptor, "descriptor");
            if (this.InvokeRequired)
            {
                this.Invoke(new ImageDescriptorDelegate(AddNewItemInternal), new object[] { descriptor });
            }
            else
            {
                AddNewItemInternal(descriptor);
            }
        }

        private void AddNewItemInternal(ImageDescriptor descriptor)
        {
            try
            {
                // AddStrip needs the thumbnail's height to match ImageSize and its width to be a
                // multiple of it. A thumbnail exactly ImageSize wide adds one entry, and the
                // returned index points to it.
                int index = this.LargeImageList.Images.AddStrip(descriptor.LargeThumbnailImage.Image);
                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
                item.ImageIndex = index;
                item.Text = FileSystemHelper.GetFileNameByPath(descriptor.FilePath);
                item.Tag = descriptor;

                // DateTime.Today is midnight of the current day, so a file created at 09:15 today
                // lands in Today, while one from 23:59 yesterday, or exactly midnight, lands in
                // Earlier.
                if (descriptor.CreationTime > DateTime.Today)
                {
                    item.Group = _today;
                }
                else
                {
                    item.Group = _older;
                }

                this.Items.Add(item);

                // The first draw must come after Items.Add, because UpdateItemViewInternal locates
                // the item through FindItemByTag.
                UpdateItemViewInternal(descriptor);
                descriptor.StateChanged += this.UpdateItemView;

                // Scrolls the list so the newly added thumbnail is in view.
                this.EnsureVisible(item.Index);
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        private void UpdateItemView(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // StateChanged passes the descriptor as sender, and it is forwarded through the
                // descriptor-typed delegate.
                this.Invoke(new ImageDescriptorDelegate(UpdateItemViewInternal), new object[] { sender });
            }
            else
            {
                UpdateItemViewInternal((ImageDescriptor)sender);
            }
        }

        private void UpdateItemViewInternal(ImageDescriptor descriptor)
        {
            try
            {
                System.Windows.Forms.ListViewItem item = FindItemByTag(descriptor);
                item.ToolTipText = descriptor.ToString();

                // Each marked image is redrawn from the descriptor's unmarked thumbnail, so
                // markers never stack. States not listed keep whatever image the item already has.
                switch (descriptor.State)
                {
                    // Shows the first frame straight away; _timer_Tick then animates the later
                    // frames.
                    case DescriptorState.Uploading:
                        this.LargeImageList.Images[item.ImageIndex].Dispose();
                        this.LargeImageList.Images[item.ImageIndex] = DrowStateImage(descriptor.LargeThumbnailImage.Image, Resources.uploading_1, true);
                        break;
                    case DescriptorState.Uploaded:
                        this.LargeImageList.Images[item.ImageIndex].Dispose();
                        this.LargeImageList.Images[item.ImageIndex] = DrowStateImage(descriptor.LargeThumbnailImage.Image, Resources.successFlag, false);
                        break;
                    case DescriptorState.Error:
                        this.LargeImageList.Images[item.ImageIndex].Dispose();
                        this.LargeImageList.Images[item.ImageIndex] = DrowStateImage(descriptor.LargeThumbnailImage.Image, Resources.errorFlag, false);
                        break;
                }

                // When this item is the only selection, clearing and reselecting it raises
                // SelectedIndexChanged again. The context menu is then rebuilt to suit the
                // descriptor's new state.
                this.RedrawItems(item.Index, item.Index, true);
                if (this.SelectedItems.Count == 1 && this.SelectedItems[0] == item)
                {
                    this.SelectedItems.Clear();
                    item.Selected = true;
                }
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        /// <summary>
        /// Returns a new image that the caller owns. The background is cloned, so the descriptor's
        /// thumbnail itself is never drawn on.
        /// </summary>
        private System.Drawing.Image DrowStateImage(System.Drawing.Image backgrooundImg, System.Drawing.Image stateImg, bool center)
        {
            System.Drawing.Image img = (System.Drawing.Image)backgrooundImg.Clone();

            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(img);
            // With a 155x115 background and a 32x32 marker, centering puts the marker at (61, 41),
            // using integer division of 123/2 and 83/2. The corner branch puts it at (123, 83),
            // flush with the bottom-right edge.
            if (center)
                graphics.DrawImage(stateImg, (backgrooundImg.Width - stateImg.Size.Width) / 2, (backgrooundImg.Height - stateImg.Size.Height) / 2, stateImg.Size.Width, stateImg.Size.Height);
            else
                graphics.DrawImage(stateImg, backgrooundImg.Width - stateImg.Size.Width, backgrooundImg.Height - stateImg.Size.Height, stateImg.Size.Width, stateImg.Size.Height);

            graphics.Flush();
            graphics.Dispose();
            return img;
        }

        private void UploaderListView_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // GetData returns null when the drag carries no file list, and the null check
                // below covers that case.
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (data != null && data.Length > 0)
                {
                    bool show = true;
                    foreach (string path in data)
                    {
                        // The extension is taken after the last dot and lowercased, so "Cat.JPG"
                        // checks "jpg". A name with no dot checks its whole path.
                        string[] sections = path.Split(new char[] { '.' });
                        if (sections.Length > 0 && !FileSystemHelper.SupportedImageExtensions.Contains(sections[sections.Length - 1].ToLower()))
                        {
                            show = false;
                            break;
                        }
                    }

                    // The Copy effect is set only when every path passes. One unsupported file
                    // leaves Effect as it was, so the whole drop is not offered.
                    if (show)
                        e.Effect = DragDropEffects.Copy;
                }
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        private void UploaderListView_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                string[] data = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (data != null && data.Length > 0)
                {
                    // Dropping only runs the upload command; the list gains new items through the
                    // repository's DescriptorAdded event.
                    CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(data);
                }
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        private void UploaderListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The menu is rebuilt on every selection change, and with nothing selected it
                // stays empty.
                this._contextMenuStripListView.Items.Clear();
                if (this.SelectedItems.Count == 1)
                {
                    System.Windows.Forms.ListViewItem item = this.SelectedItems[0];
                    ImageDescriptor src = (ImageDescriptor)item.Tag;

                    // One selection uses the single-descriptor menu builder, while several
                    // selections use the builder that takes an array.
                    this._contextMenuStripListView.Items.AddRange(MainForm.Instance._uiFactory.GetListViewMenuItemsForDescriptor(src));
                }
                else if (this.SelectedItems.Count > 1)
                {
                    List<ImageDescriptor> sources = new List<ImageDescriptor>();
                    foreach (System.Windows.Forms.ListViewItem item in this.SelectedItems)
                    {
                        sources.Add((ImageDescriptor)item.Tag);
                    }

                    this._contextMenuStripListView.Items.AddRange(MainForm.Instance._uiFactory.GetListViewMenuItemsForDescriptors(sources.ToArray()));
                }
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }

        private void UploaderListView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // With nothing selected, pressing Delete still runs RemoveImageCommand, passing an
                // empty array.
                if (e.KeyCode == System.Windows.Forms.Keys.Delete)
                {
                    List<ImageDescriptor> sources = new List<ImageDescriptor>();
                    foreach (System.Windows.Forms.ListViewItem item in this.SelectedItems)
                    {
                        sources.Add((ImageDescriptor)item.Tag);
                    }

                    CommandProvider.Instance.GetCommand<RemoveImageCommand>().Execute(sources.ToArray());
                }
            }
            catch (System.Exception ex)
            {
                ErrorManager.HandleError(ex);
            }
        }
    }
}

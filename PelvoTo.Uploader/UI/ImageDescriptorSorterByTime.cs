using System.Collections;
using System.Windows.Forms;

using PelvoTo.Uploader.BusinessLogic;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// Orders list items by their descriptor's creation time, newest first.
    /// </summary>
    internal class ImageDescriptorSorterByTime : IComparer
    {
        public int Compare(object x, object y)
        {
            ImageDescriptor first = (ImageDescriptor)((ListViewItem)x).Tag;
            ImageDescriptor second = (ImageDescriptor)((ListViewItem)y).Tag;
            return second.CreationTime.CompareTo(first.CreationTime);
        }
    }
}

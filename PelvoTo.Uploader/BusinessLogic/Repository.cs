using System;
using System.Collections.Generic;
using System.IO;

using PelvoTo.Uploader.Helpers;

namespace PelvoTo.Uploader.BusinessLogic
{
    /// <summary>
    /// Thread-safe list of the uploads. It is saved to the user's data folder when it changes or
    /// an upload ends, and loaded back at start.
    /// </summary>
    internal class Repository
    {
        #region Fields

        public static readonly Repository Instance = new Repository();

        private readonly object _synchronizer = new object();
        private readonly List<ImageDescriptor> _descriptors = new List<ImageDescriptor>();

        #endregion

        #region Events

        public event ImageDescriptorDelegate DescriptorAdded;
        public event ImageDescriptorDelegate DescriptorRemoved;

        #endregion

        #region public properties

        public ImageDescriptor[] Descriptors
        {
            get
            {
                lock (_synchronizer)
                {
                    return _descriptors.ToArray();
                }
            }
        }

        /// <summary>
        /// The file the list is kept in between runs.
        /// </summary>
        public static string FilePath
        {
            get { return Path.Combine(FileSystemHelper.UserDataFolder, "uploads.xml"); }
        }

        #endregion

        #region public methods

        public void AddDescriptor(ImageDescriptor descriptor)
        {
            AddDescriptorInternal(descriptor);
            Save();
        }

        /// <summary>
        /// Raises DescriptorRemoved only when the descriptor was in the list.
        /// </summary>
        public void RemoveDescriptor(ImageDescriptor descriptor)
        {
            bool removed;
            lock (_synchronizer)
            {
                removed = _descriptors.Remove(descriptor);
            }
            if (removed)
            {
                OnDescriptorRemoved(descriptor);
                Save();
            }
        }

        public bool Contains(ImageDescriptor descriptor)
        {
            lock (_synchronizer)
            {
                return _descriptors.Contains(descriptor);
            }
        }

        /// <summary>
        /// Empties the list, raising DescriptorRemoved for each descriptor.
        /// </summary>
        public void Clear()
        {
            ImageDescriptor[] descriptors;
            lock (_synchronizer)
            {
                descriptors = _descriptors.ToArray();
                _descriptors.Clear();
            }
            foreach (ImageDescriptor descriptor in descriptors)
            {
                OnDescriptorRemoved(descriptor);
            }
            Save();
        }

        /// <summary>
        /// Adds the uploads saved by an earlier run; a missing file leaves the list as it is.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            ImageDescriptor[] descriptors;
            using (FileStream stream = File.OpenRead(FilePath))
            {
                descriptors = SerializationHelper.Deserialize<ImageDescriptor[]>(stream);
            }
            foreach (ImageDescriptor descriptor in descriptors)
            {
                AddDescriptorInternal(descriptor);
            }
        }

        public void Save()
        {
            lock (_synchronizer)
            {
                Directory.CreateDirectory(FileSystemHelper.UserDataFolder);
                using (FileStream stream = File.Create(FilePath))
                {
                    SerializationHelper.Serialize(_descriptors.ToArray(), stream);
                }
            }
        }

        #endregion

        #region private methods

        private void AddDescriptorInternal(ImageDescriptor descriptor)
        {
            lock (_synchronizer)
            {
                _descriptors.Add(descriptor);
            }
            descriptor.StateChanged += descriptor_StateChanged;
            if (DescriptorAdded != null)
            {
                DescriptorAdded(descriptor);
            }
        }

        private void OnDescriptorRemoved(ImageDescriptor descriptor)
        {
            descriptor.StateChanged -= descriptor_StateChanged;
            if (DescriptorRemoved != null)
            {
                DescriptorRemoved(descriptor);
            }
        }

        /// <summary>
        /// Saves when an upload ends. This runs inside the upload, so a failed save is only
        /// traced and does not count as a failed upload.
        /// </summary>
        private void descriptor_StateChanged(object sender, EventArgs e)
        {
            if (((ImageDescriptor)sender).State != DescriptorState.Uploading && Contains((ImageDescriptor)sender))
            {
                try
                {
                    Save();
                }
                catch (Exception ex)
                {
                    ErrorManager.HandleError(new UploaderException(ex.Message, ex, false));
                }
            }
        }

        #endregion
    }
}
